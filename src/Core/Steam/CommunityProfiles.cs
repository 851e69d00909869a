/*
 * Fetches a Steam community profile page and scrapes the persona name and avatar url out of its
 * HTML, delivering them through a promise.
 */
using SolneZo.Core.Async;

namespace SolneZo.Core.Steam
{
    public static class CommunityProfiles
    {
        private static HttpClient _communityClient = new HttpClient(Environment.GetEnvironmentVariable("SOLNEZO_STEAM_URL") ?? "http://steamcommunity.com/");

        public static IPromise<SteamProfile> Get(ulong steam_id)
            => new Promise<SteamProfile>(promise =>
            {
                _communityClient.Get($"/profiles/{steam_id.ToString()}", response =>
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // Non-2xx statuses reject with error code 3 and the numeric status in the
                        // detail, for example "Http Error 404".
                        promise.Reject(Error.Create(3, "Failed to get steam community profile",
                            "Http Error " + ((int) response.StatusCode).ToString()));
                        return;
                    }

                    var steamProfile = new SteamProfile();
                    steamProfile.steam_id = steam_id;
                    // If a marker is missing, Split yields one element and indexing [1] throws
                    // instead of rejecting.
                    steamProfile.name = response.Content.Split("<span class=\"actual_persona_name\">")[1].Split("</span>")[0];
                    steamProfile.avatar_url = response.Content.Split("<div class=\"playerAvatarAutoSizeInner\">")[1].TrimStart(' ').Split("<img src=\"")[1].Split("\">")[0];
                    promise.Resolve(steamProfile);
                });
            });
    }
}
