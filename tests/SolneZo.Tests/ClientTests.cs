/*
 * Runs the network clients end to end against StandInServers. The static constructor starts the
 * servers once on a free loopback port and points every SOLNEZO_* variable at them. HTTP clients
 * report through callbacks, and the tests read results right after each call returns, so they rely
 * on the callback having run by then. Promise and gateway results go into TaskCompletionSource
 * objects and are awaited under Limit. The tests see what the server received in two ways:
 * StandInServers.Printed, and the JSON echo the server returns for any request no route matches.
 * GatewayApi and CentralGatewayApi are static, so their connections and tokens carry over between
 * tests.
 */
using Newtonsoft.Json.Linq;
using SolneZo.Cloud;
using SolneZo.Core;
using SolneZo.Core.Analytics;
using SolneZo.Core.Async;
using SolneZo.Core.Discord;
using SolneZo.Core.Steam;
using SolneZo.Servers;
using WebSocketSharp.Server;

namespace SolneZo.Tests {
    /// <summary>
    /// The clients against stubs/Servers, started once on a free port of 127.0.0.1. The tests of
    /// one class run one after another, which the static gateways need.
    /// </summary>
    public class ClientTests {
        /// <summary>
        /// One cap for every awaited result, so a server that never answers fails the test and does
        /// not hang it.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(30);
        private static readonly string   Url;
        private static readonly HttpServer Server;

        /// <summary>
        /// A static constructor, so the settings are in place before the first test starts.
        /// </summary>
        static ClientTests() {
            // The same port goes into Start and into every URL below, so all clients reach this
            // one server.
            var port = PromiseTests.FreePort();
            Server = StandInServers.Start(port);
            Url = $"http://127.0.0.1:{port}";
            foreach (var name in new[] { "SOLNEZO_STEAM_URL", "SOLNEZO_ANALYTICS_URL", "SOLNEZO_CLOUD_URL" })
                Environment.SetEnvironmentVariable(name, Url);
            // The central gateway URL ends in "/", the path where StandInServers serves
            // CentralGateway. The sockets URL has no trailing slash.
            Environment.SetEnvironmentVariable("SOLNEZO_CENTRAL_URL", $"ws://127.0.0.1:{port}/");
            Environment.SetEnvironmentVariable("SOLNEZO_SOCKETS_URL", $"ws://127.0.0.1:{port}");
        }

        /// <summary>
        /// The open connections to the stand-in's WebSocket service at the path.
        /// </summary>
        private static WebSocketSessionManager Sessions(string path) => Server.WebSocketServices[path].Sessions;

        private sealed class Score : IAnalyticsSerializable {
            public Dictionary<string, object> Serialize() => new() { ["points"] = 7 };
        }

        [Fact]
        public void HttpClient_SendsEachVerbWithQueryAndHeaders() {
            var client  = new HttpClient(Url);
            var query   = new StringStringDictionary { ["page"] = "2" };
            var headers = new StringStringDictionary { ["Authorization"] = "Bearer abc" };
            var echoes  = new List<JObject>();
            // Each echo is the JSON that StandInServers writes for an unmatched request: method,
            // path, query, Authorization header and raw body.
            OnResponseCallback keep = response => echoes.Add(JObject.Parse(response.Content));

            // The asserts index echoes 0 to 3 in call order. That holds only if each callback has
            // run before its call returns.
            client.Get("/items", keep, query, headers);
            client.Post("/items", new { name = "box" }, keep, query, headers);
            client.Put("/items/1", new { name = "crate" }, keep);
            client.Delete("/items/1", keep, query);

            Assert.Equal(new[] { "GET", "POST", "PUT", "DELETE" }, echoes.Select(echo => (string) echo["method"]));
            Assert.Equal("2", (string) echoes[0]["query"]["page"]);
            Assert.Equal("Bearer abc", (string) echoes[1]["authorization"]);
            // The anonymous object is expected to serialize to compact JSON with no spaces,
            // exactly as it arrived in the echoed body.
            Assert.Equal("{\"name\":\"box\"}", (string) echoes[1]["body"]);
            Assert.Equal("/items/1", (string) echoes[2]["path"]);
            Assert.Equal("{\"name\":\"crate\"}", (string) echoes[2]["body"]);
            Assert.Equal("2", (string) echoes[3]["query"]["page"]);

            // With no base address, each url is absolute.
            new HttpClient().Get($"{Url}/absolute", keep);
            // Index 4, because the four verb calls above filled 0 to 3.
            Assert.Equal("/absolute", (string) echoes[4]["path"]);
        }

        [Fact]
        public void HttpClient_TransportFailureReachesTheCallback() {
            HttpClientResponse answer = null;
            // Nothing listens on a freshly found free port, so the connection fails. The response
            // then carries ErrorException rather than a status sent by a server.
            new HttpClient($"http://127.0.0.1:{PromiseTests.FreePort()}").Get("/", response => answer = response);

            // answer is read without any wait, so the callback must run before Get returns, even
            // when the request fails.
            Assert.NotNull(answer.ErrorException);
            Assert.False(answer.IsSuccessStatusCode);
        }

        [Fact]
        public async Task CommunityProfiles_ReadsNameAndAvatar() {
            var profile = new TaskCompletionSource<SteamProfile>();
            // StandInServers looks the id up as the first tab-separated field of profiles.txt. It
            // writes fields 1 and 2 into HTML, which the client is expected to parse back into
            // name and avatar_url.
            CommunityProfiles.Get(76561197960287930).Then(profile.SetResult);

            var result = await profile.Task.WaitAsync(Limit);
            Assert.Equal(76561197960287930ul, result.steam_id);
            Assert.Equal("Rabscuttle", result.name);
            Assert.Equal("https://avatars.example/rabscuttle_full.jpg", result.avatar_url);
        }

        [Fact]
        public async Task CommunityProfiles_UnknownIdRejects() {
            var error = new TaskCompletionSource<Error>();
            // Id 1 has no line in profiles.txt, so the server answers 404 and the promise rejects.
            // Only Catch is attached, so only a rejection completes the source.
            CommunityProfiles.Get(1).Catch(error.SetResult);

            var result = await error.Task.WaitAsync(Limit);
            // The test pins errorCode 3 and the detail text the client is expected to give a 404
            // answer.
            Assert.Equal(3, result.errorCode);
            Assert.Equal("Http Error 404", result.detail);
        }

        [Fact]
        public void AnalyticsClient_PostsEventsWithAndWithoutData() {
            // LogEvent returns nothing to await. The events are looked for in Printed right
            // afterwards, so each post is expected to have finished before LogEvent returns.
            AnalyticsClient.LogEvent("tests", "opened");
            AnalyticsClient.LogEvent("tests", "scored", new Score(), "a hint");

            // Printed keeps every line since the servers started, including other tests' lines, so
            // the asserts use Contains rather than an exact count.
            var events = StandInServers.Printed.Where(line => line.StartsWith("analytics event: ")).ToList();
            // Without a data object, EventData is expected to be an empty object. With one, it
            // holds the dictionary from Serialize, and the hint goes in its own field.
            Assert.Contains(events, line => line.Contains("\"EventName\":\"opened\"") && line.Contains("\"EventData\":{}"));
            Assert.Contains(events, line => line.Contains("\"EventData\":{\"points\":7}") && line.Contains("\"Hint\":\"a hint\""));
        }

        [Fact]
        public void DiscordWebhook_PostsTheMessage() {
            // StandInServers checks neither the webhook id nor the token segment. It prints the
            // path and the content field of the posted JSON, which the assert matches whole.
            new DiscordWebhook($"{Url}/api/webhooks/1/secret").Send("Server restarted");

            Assert.Contains("webhook /api/webhooks/1/secret: Server restarted", StandInServers.Printed);
        }

        [Fact]
        public void CloudHttpApi_SendsGetAndPostWithTheToken() {
            // The expected header depends on test order. Once GatewayApi holds a token it is that
            // token; before that, the client sends the literal "None".
            var token  = GatewayApi.AccessTokenExists ? GatewayApi.AccessToken : "None";
            var echoes = new List<JObject>();
            CloudHttpApi.SendGet("/players/me", response => echoes.Add(JObject.Parse(response.Content)), new StringStringDictionary { ["full"] = "1" });
            CloudHttpApi.SendPost("/players/me", new { bio = "hi" }, response => echoes.Add(JObject.Parse(response.Content)));

            // Comparing tuples puts all four fields in one assert, and a failure reports both
            // whole tuples.
            Assert.Equal(("GET", "/players/me", "1", token), ((string) echoes[0]["method"], (string) echoes[0]["path"], (string) echoes[0]["query"]["full"], (string) echoes[0]["authorization"]));
            Assert.Equal(("POST", "{\"bio\":\"hi\"}", token), ((string) echoes[1]["method"], (string) echoes[1]["body"], (string) echoes[1]["authorization"]));
        }

        [Fact]
        public async Task GatewayApi_HandsItsTokenToTheCloudApi() {
            // Reads back, through the echo, the Authorization header the cloud API sent. It
            // returns sent straight after SendGet, so the callback has to run before SendGet
            // returns.
            string Authorization() {
                string sent = null;
                CloudHttpApi.SendGet("/token", response => sent = (string) JObject.Parse(response.Content)["authorization"]);
                return sent;
            }
            // This relies on GatewayApi not having been initialised yet in this process. No other
            // test here calls LazyInit.
            Assert.Equal("None", Authorization());

            var hello = new TaskCompletionSource();
            var token = new TaskCompletionSource<string>();
            // Both handlers are registered before LazyInit, so the first hello acknowledgement and
            // the first token sent after connecting each find a handler.
            GatewayApi.OnHelloAcknowledgement(hello.SetResult);
            GatewayApi.OnAccessToken(token.SetResult);
            // Version selects the gateway path, so it must match the path where StandInServers
            // serves DatabaseGateway.
            GatewayApi.Version = StandInServers.DatabaseVersion;
            GatewayApi.LazyInit("tests");

            await hello.Task.WaitAsync(Limit);
            // The server is expected to issue a token of 32 characters.
            Assert.Equal(32, (await token.Task.WaitAsync(Limit)).Length);
            Assert.Equal(GatewayApi.AccessToken, Authorization());

            // A reply reaches its handler though another message comes first: a handler holds the
            // messages back until both are sent.
            var holding = new ManualResetEventSlim();
            var gate    = new ManualResetEventSlim();
            var reply   = new TaskCompletionSource<GatewayMessage>();
            // holding.Wait below ensures this handler is running before first is sent. gate.Wait
            // has its own limit, so a failed assert cannot block the handler's thread for good.
            GatewayApi.SendMessage(new GatewayMessage { id = "hold" }, _ => { holding.Set(); gate.Wait(Limit); });
            Assert.True(holding.Wait(Limit));
            GatewayApi.SendMessage(new GatewayMessage { id = "first" });
            GatewayApi.SendMessage(new GatewayMessage { id = "second" }, reply.SetResult);
            gate.Set();
            Assert.Equal("second", (await reply.Task.WaitAsync(Limit)).id);

            // Each time the server drops the connection, the client connects again.
            var sessions = Sessions($"/{StandInServers.DatabaseVersion}/db/prodclient");
            // Two rounds show that reconnecting happens again and not just once. Each round closes
            // the open session and waits for an id other than the dropped one.
            for (var drop = 0; drop < 2; drop++) {
                // Single throws if a reconnect left more than one session open, so this line also
                // checks there is exactly one connection.
                var dropped = sessions.ActiveIDs.Single();
                sessions.CloseSession(dropped);
                Assert.True(SpinWait.SpinUntil(() => sessions.ActiveIDs.Any(id => id != dropped), Limit), $"no reconnect after drop {drop + 1}");
            }

            // The test ends disconnected, so the static gateway is not left connected or
            // reconnecting.
            await GatewayApi.DisconnectAsync();
            Assert.True(SpinWait.SpinUntil(() => !GatewayApi.Connected, Limit));
        }

        [Fact]
        public async Task CentralGatewayApi_IdentifiesAndGetsReplies() {
            // A true result is expected to mean the connection is ready, which ConnectedAndReady
            // then confirms.
            Assert.True(await CentralGatewayApi.ConnectAsync("1.0", "2.0"));
            Assert.True(CentralGatewayApi.ConnectedAndReady);

            var ack = new TaskCompletionSource<CentralGatewayMessage>();
            // The reply does not come from the awaited SendMessage task. The handler completes
            // ack, which is then awaited under its own limit.
            await CentralGatewayApi.SendMessage(CentralGatewayOpCode.Heartbeat, null, new WaitForMessageOptions {
                opCode  = CentralGatewayOpCode.HeartbeatAck,
                handler = ack.SetResult
            });

            Assert.Equal(CentralGatewayOpCode.HeartbeatAck, (await ack.Task.WaitAsync(Limit)).opCode);
            // Checks that the server received an Identify during ConnectAsync.
            Assert.Contains("central gateway: Identify #0", StandInServers.Printed);

            // A request that gets no reply stops waiting.
            await CentralGatewayApi.SendMessage(CentralGatewayOpCode.Hello, null, new WaitForMessageOptions { opCode = CentralGatewayOpCode.Hello }).WaitAsync(Limit);

            // Requests sent at once each get their own sequence.
            var sent = Enumerable.Range(0, 4).Select(_ => new WaitForMessageOptions { opCode = CentralGatewayOpCode.HeartbeatAck, handler = _ => { } }).ToList();
            var start = new Barrier(sent.Count);
            await Task.WhenAll(sent.Select(options => Task.Factory.StartNew(() => { start.SignalAndWait(); return CentralGatewayApi.InternalSendMessage(CentralGatewayOpCode.Heartbeat, null, options); }, TaskCreationOptions.LongRunning).Unwrap()));
            // Four distinct sequences show that no two overlapping sends took the same number. Any
            // shared value would bring the count below 4.
            Assert.Equal(4, sent.Select(options => options.sentMessage.sequence).Distinct().Count());

            // After the server drops the connection, sends start reconnects and a connect succeeds,
            // leaving one connection open.
            var sessions = Sessions("/");
            sessions.CloseSession(sessions.ActiveIDs.Single());
            // SpinUntil polls until the client sees the drop, so the sends below start while it is
            // disconnected.
            Assert.True(SpinWait.SpinUntil(() => !CentralGatewayApi.Connected, Limit));
            await Task.WhenAll(CentralGatewayApi.SendMessage(CentralGatewayOpCode.Heartbeat, null, null), CentralGatewayApi.SendMessage(CentralGatewayOpCode.Heartbeat, null, null));
            Assert.True(await CentralGatewayApi.ConnectAsync("1.0", "2.0"));
            // Polls for up to Limit for exactly one open session. The failure message shows the
            // count at the moment it fails.
            Assert.True(SpinWait.SpinUntil(() => sessions.ActiveIDs.Count() == 1, Limit), $"{sessions.ActiveIDs.Count()} connections open");
        }

        [Fact]
        public void CentralGatewayMessage_PushNotificationIsReadAndCast() {
            // The frame is built by hand with the wire names op, d and s. The msg inside d is a
            // JSON string nested as text.
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<CentralGatewayMessage>(
                "{\"op\":1,\"d\":{\"id\":\"MessageReceived\",\"msg\":\"{\\\"content\\\":\\\"hi\\\"}\"},\"s\":4}");
            Assert.True(CentralPushNotification.IsPushNotificationMessage(message));

            // data is serialized back to JSON because PushNotificationParser takes a string.
            var notification = MessageParsers.PushNotificationParser(Newtonsoft.Json.JsonConvert.SerializeObject(message.data));
            Assert.Equal(CentralPushNotification.MessageReceived, notification.id);
            // CastMsg is expected to parse the nested msg text into an OpenlabMessage.
            Assert.Equal("hi", notification.CastMsg<SolneZo.Cloud.Json.OpenlabMessage>().content);

            Assert.Equal("MessageReceived", message.Get(MessageParsers.StringParser, "id"));
            // Assert.Throws matches the exact type, so Get must throw Exception itself, not a
            // subclass, for a key that is missing.
            Assert.Throws<Exception>(() => message.Get(MessageParsers.IntParser, "heartbeat_interval"));
            // A message built from data alone, with an id that is not a known notification, is
            // expected not to count as a push notification.
            Assert.False(CentralPushNotification.IsPushNotificationMessage(new CentralGatewayMessage { data = new() { ["id"] = "x" } }));
        }
    }
}
