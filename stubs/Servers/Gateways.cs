// Stand-in for the central gateway and the database gateway: WebSocket services that answer
// each message the way SolneZo's clients wait for.
using Newtonsoft.Json;
using SolneZo.Cloud;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SolneZo.Servers {
    /// <summary>
    /// Identify is answered by Hello and Heartbeat by HeartbeatAck, each with the sequence it got.
    /// </summary>
    internal sealed class CentralGateway : WebSocketBehavior {
        private const string HeartbeatInterval = "10000";

        protected override void OnMessage(MessageEventArgs e) {
            var message = JsonConvert.DeserializeObject<CentralGatewayMessage>(e.Data);
            StandInServers.Print($"central gateway: {message.opCode} #{message.sequence}");

            var reply = message.opCode switch {
                CentralGatewayOpCode.Identify  => new CentralGatewayMessage {
                    opCode = CentralGatewayOpCode.Hello,
                    data   = new Dictionary<string, string> { ["heartbeat_interval"] = HeartbeatInterval }
                },
                CentralGatewayOpCode.Heartbeat => new CentralGatewayMessage {
                    opCode = CentralGatewayOpCode.HeartbeatAck,
                    data   = new Dictionary<string, string>()
                },
                _ => null
            };
            if (reply == null) return;

            reply.sequence = message.sequence;
            Send(JsonConvert.SerializeObject(reply));
        }
    }

    /// <summary>
    /// The "hello" message is answered by a Hello whose data holds a fresh access token; any other
    /// message comes back as it is.
    /// </summary>
    internal sealed class DatabaseGateway : WebSocketBehavior {
        protected override void OnMessage(MessageEventArgs e) {
            var message = JsonConvert.DeserializeObject<GatewayMessage>(System.Text.Encoding.UTF8.GetString(e.RawData));
            StandInServers.Print($"database gateway: {message.id}");
            if (message.id != "hello") {
                Send(JsonConvert.SerializeObject(message));
                return;
            }

            Send(JsonConvert.SerializeObject(new GatewayMessage {
                id   = message.id,
                conn = GatewayProtocol.Hello,
                data = JsonConvert.SerializeObject(new HelloAckResponse {
                    serverMessage = "Hello",
                    token         = Guid.NewGuid().ToString("N")
                })
            }));
        }
    }
} // namespace SolneZo.Servers
