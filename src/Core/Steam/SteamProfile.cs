namespace SolneZo.Core.Steam
{
    /// <summary>
    /// A Steam Community profile as read from its page.
    /// </summary>
    public class SteamProfile
    {
        public ulong steam_id;
        public string name;
        public string avatar_url;
    }
}
