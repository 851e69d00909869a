/*
 * Calls each client once, in order, and prints what each one returns: a Steam profile, an
 * analytics event, a Discord webhook post, a central gateway connect, a gateway access token and a
 * cloud GET. After all of these it ends through Application.Quit, and the OnQuit handler is
 * registered before any of them. The promise and callback results are moved into
 * TaskCompletionSource objects. Each is awaited with a 30-second WaitAsync limit, so a server that
 * never answers ends Main with a TimeoutException and does not hang it.
 */
using SolneZo;
using SolneZo.Cloud;
using SolneZo.Core.Analytics;
using SolneZo.Core.Async;
using SolneZo.Core.Discord;
using SolneZo.Core.Steam;

namespace SolneZo.Example {
    /// <summary>
    /// Runs each client once against the servers the SOLNEZO_* settings point at (see README).
    /// </summary>
    public static class Program {
        private sealed class StartedEvent : IAnalyticsSerializable {
            public Dictionary<string, object> Serialize() => new() { ["example"] = true };
        }

        public static async Task Main() {
            Application.OnQuit += reason => Console.WriteLine($"Quitting, reason {reason}");

            var profile = new TaskCompletionSource<SteamProfile>();
            // A rejection is wrapped in an Exception, so the awaited task fails at once and does
            // not wait out the 30 seconds.
            CommunityProfiles.Get(76561197960287930).Then(profile.SetResult).Catch(error => profile.SetException(new Exception(error.ToString())));
            var steam = await profile.Task.WaitAsync(TimeSpan.FromSeconds(30));
            Console.WriteLine($"Steam profile: {steam.name}, avatar {steam.avatar_url}");

            AnalyticsClient.LogEvent("example", "started", new StartedEvent());
            Console.WriteLine("Analytics event logged");

            // The stand-in serves Discord webhooks beside the cloud API.
            new DiscordWebhook(Environment.GetEnvironmentVariable("SOLNEZO_CLOUD_URL") + "/api/webhooks/1/example").Send("Example started");
            Console.WriteLine("Discord message sent");

            Console.WriteLine($"Central gateway connected: {await CentralGatewayApi.ConnectAsync("1.0", "example")}");

            var token = new TaskCompletionSource<string>();
            GatewayApi.OnAccessToken(token.SetResult);
            GatewayApi.Version = "v1";
            GatewayApi.LazyInit("example");
            Console.WriteLine($"Access token: {await token.Task.WaitAsync(TimeSpan.FromSeconds(30))}");

            CloudHttpApi.SendGet("/players/me", response => Console.WriteLine($"Cloud API answered {(int) response.StatusCode}: {response.Content}"));

            Application.Quit(0);
        }
    }
}
