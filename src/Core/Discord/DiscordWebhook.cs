/*
 * Sends a text message to a webhook URL by posting a dictionary whose content field holds it,
 * using an empty path and a callback that ignores the response.
 */
using System.Runtime.Versioning;

namespace SolneZo.Core.Discord {
    public struct DiscordWebhook {
        
        private HttpClient _httpClient;

        public DiscordWebhook(string url) {
            _httpClient = new HttpClient(url);
        }


        public void Send(string message) {
            _httpClient.Post<Dictionary<string, object>>("", new Dictionary<string, object>() {
                ["content"] = message
            }, response => { });
        }
    } // struct DiscordWebhook
} // namespace SolneZo.Core.Discord
