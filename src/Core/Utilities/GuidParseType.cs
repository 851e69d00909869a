namespace SolneZo.Core.Utilities
{
    /// <summary>
    /// NonEscaping is the 32-character form without hyphens, Escaping the 36-character hyphenated one.
    /// </summary>
    public enum GuidParseType
    {
        None,
        NonEscaping,
        Escaping
    }
}
