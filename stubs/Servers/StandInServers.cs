// Stand-in for the servers SolneZo talks to (Steam Community, analytics, Discord webhooks, the cloud
// API and the two gateways), on one websocket-sharp HttpServer bound to 127.0.0.1.
using System.Collections.Concurrent;
using System.Net;
using Newtonsoft.Json;
using WebSocketSharp.Server;

namespace SolneZo.Servers {
    public static class StandInServers {
        /// <summary>
        /// The database gateway's version, the {version} of /{version}/db/prodclient.
        /// </summary>
        public const string DatabaseVersion = "v1";

        /// <summary>
        /// Every line the stand-in printed, oldest first.
        /// </summary>
        public static readonly ConcurrentQueue<string> Printed = new();

        public static void Main(string[] args) {
            var server = Start(int.Parse(args[0]));
            Print($"Stand-in servers on http://127.0.0.1:{server.Port}, Ctrl+C stops them.");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpServer Start(int port) {
            var server = new HttpServer(IPAddress.Loopback, port);
            server.AddWebSocketService<CentralGateway>("/");
            server.AddWebSocketService<DatabaseGateway>($"/{DatabaseVersion}/db/prodclient");
            server.OnGet    += (_, e) => Answer(e);
            server.OnPost   += (_, e) => Answer(e);
            server.OnPut    += (_, e) => Answer(e);
            server.OnDelete += (_, e) => Answer(e);
            server.Start();
            return server;
        }

        internal static void Print(string line) {
            Printed.Enqueue(line);
            Console.WriteLine(line);
        }

        private static void Answer(HttpRequestEventArgs e) {
            var request = e.Request;
            var path    = request.Url.AbsolutePath;
            var body    = new StreamReader(request.InputStream).ReadToEnd();

            if (request.HttpMethod == "GET" && path.StartsWith("/profiles/")) {
                var profile = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "profiles.txt"))
                                  .Select(line => line.Split('\t'))
                                  .FirstOrDefault(fields => fields[0] == path["/profiles/".Length..]);
                if (profile == null) {
                    Write(e, 404, "text/html", "<html><body>The specified profile could not be found.</body></html>");
                    return;
                }

                Write(e, 200, "text/html", "<html><body><div class=\"profile_header\">" +
                                           $"<div class=\"playerAvatarAutoSizeInner\"> <img src=\"{profile[2]}\"></div>" +
                                           $"<span class=\"actual_persona_name\">{profile[1]}</span></div></body></html>");
            } else if (request.HttpMethod == "POST" && path == "/client/event") {
                Print($"analytics event: {body}");
                Write(e, 200, "application/json", "{}");
            } else if (request.HttpMethod == "POST" && path.StartsWith("/api/webhooks/")) {
                // Any webhook id and token are accepted here, and the content is printed. Discord
                // checks the webhook and answers an unknown one with an error. A body without
                // content throws here, where Discord answers 400.
                Print($"webhook {path}: {JsonConvert.DeserializeObject<Dictionary<string, object>>(body)["content"]}");
                Write(e, 204, "application/json", "");
            } else {
                Write(e, 200, "application/json", JsonConvert.SerializeObject(new {
                    method        = request.HttpMethod,
                    path,
                    query         = request.QueryString.AllKeys.ToDictionary(key => key, key => request.QueryString[key]),
                    authorization = request.Headers["Authorization"],
                    body
                }));
            }
        }

        private static void Write(HttpRequestEventArgs e, int status, string contentType, string text) {
            var bytes = System.Text.Encoding.UTF8.GetBytes(text);
            e.Response.StatusCode      = status;
            e.Response.ContentType     = contentType;
            e.Response.ContentLength64 = bytes.Length;
            e.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
} // namespace SolneZo.Servers
