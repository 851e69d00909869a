namespace SolneZo.Core.Static
{
    /// <summary>
    /// What a central gateway session asks to receive.
    /// </summary>
    public enum Intents
    {
        COMMUNICATIONS = 1
    }
}
