/*
 * Keeps a WebSocket connection to a database socket service and performs a hello handshake that
 * returns an access token. Other code registers callbacks through OnAccessToken and
 * OnHelloAcknowledgement. These run at once if the event has already happened, or else when the
 * hello reply arrives. SendMessage matches a reply to its request by message id with a handler
 * that detaches itself. A close not started by DisconnectAsync triggers a background reconnect
 * attempt.
 */
using SolneZo.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebsocketClient = WebSocketSharp.WebSocket;

namespace SolneZo.Cloud
{
	public static class GatewayApi
	{
		public static string Version = "";
		private static readonly string SocketType = "prod";
		private static string _accessToken = "";
		private static List<Action<string>> _onAccessTokenActions = new();
		private static List<Action> _onHelloAckActions = new();

		public static bool Handshaked => _helloAcked;
		public static bool AccessTokenExists { get; private set; }
		public static bool Connected => socketConnection != null ? socketConnection.ReadyState == WebSocketSharp.WebSocketState.Open : false;
		/// <summary>
		/// Setting the token runs every registered token callback each time; the list is never
		/// cleared, so a later token reaches the same callbacks again.
		/// </summary>
		public static string AccessToken {
			get => _accessToken;
			private set
			{
				_accessToken = value;
				AccessTokenExists = true;

				foreach (var a in _onAccessTokenActions)
					a(_accessToken);
			}
		}

		private static string platformId;
		private static WebsocketClient socketConnection;
		/// <summary>
		/// Set only by DisconnectAsync, so any other close counts as unexpected and triggers a
		/// reconnect.
		/// </summary>
		private static bool actualDisconnect = false;
		/// <summary>
		/// Stops a second reconnect from starting while one is in progress; cleared by a successful
		/// reconnect or after 5 seconds.
		/// </summary>
		private static bool tryingToConnect = false;
		private static bool _helloAcked = false;

		/// <summary>
		/// Blocks the caller until the first connect attempt and hello send finish, then hooks
		/// disconnection to application quit.
		/// </summary>
		public static void LazyInit(string platformId)
		{
			GatewayApi.platformId = platformId;
			ConnectAsync().Wait();
			Application.OnQuit += async (int reason) => await DisconnectAsync();
		}

		/// <summary>
		/// Callbacks added before the handshake run once, when the hello reply arrives.
		/// </summary>
		public static void OnHelloAcknowledgement(Action action)
		{
			if (Handshaked)
				action();
			else
				_onHelloAckActions.Add(action);
		}

		public static void OnAccessToken(Action<string> action)
		{
			if (AccessTokenExists)
				action(_accessToken);
			else
				_onAccessTokenActions.Add(action);
		}

		public static async Task ConnectAsync()
		{
			// The path adds the version and socket type, e.g. Version "v2" gives
			// ".../v2/db/prodclient".
			string url = $"{Environment.GetEnvironmentVariable("SOLNEZO_SOCKETS_URL") ?? "ws://sockets.service.example:2819"}/{Version}/db/{SocketType}client";
			Openlabs.Mgcxm.Internal.Logger.Warning($"Connecting to {url}");
			socketConnection = new WebsocketClient(url);
			socketConnection.OnClose += SocketConnection_OnClose;
			socketConnection.Connect();
			connectTime = DateTime.Now.Ticks;
			// Allows a fixed 3 seconds to open; if the socket is still closed, no hello is sent
			// and nothing retries.
			await Task.Delay(3000);
			if (!Connected)
				Openlabs.Mgcxm.Internal.Logger.Error($"Failed to connect to database. Connection timed out. Current state = {socketConnection.ReadyState}");
			else
			{
				SendMessage(new()
				{
					id = "hello",
					conn = GatewayProtocol.Hello,
					data = Newtonsoft.Json.JsonConvert.SerializeObject(new HelloRequest
					{
						deviceId = Device.GetSystemId(),
						platformId = platformId
					})
				}, (GatewayMessage message) =>
				{
					var helloResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<HelloAckResponse>(message.data);
					_helloAcked = true;
					// The token is set before the hello callbacks run, so those callbacks can
					// already read AccessToken.
					AccessToken = helloResponse.token;
					foreach (var action in _onHelloAckActions)
						action();
				});
			}
		}

		private static long connectTime;

		private static void SocketConnection_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
		{
			if (!actualDisconnect)
			{
				Openlabs.Mgcxm.Internal.Logger.Error("Disconnected from database! This was unexpected. Automatically connecting.");
				// Only one reconnect check runs per close event. A reconnect that opens clears the
				// flag; one that fails leaves it set, and a close after 5 seconds only clears it.
				Task.Factory.StartNew(async () =>
				{
					if (socketConnection.ReadyState == WebSocketSharp.WebSocketState.Closed &&
						!tryingToConnect)
					{
						socketConnection.Connect();
						connectTime = DateTime.Now.Ticks;
						tryingToConnect = !Connected;
					}
					else if (tryingToConnect)
					{
						// Five seconds is 50,000,000 ticks, each tick being 100 ns.
						if (DateTime.Now.Ticks - connectTime > TimeSpan.FromSeconds(5).Ticks)
						{
							tryingToConnect = false;
						}
					}
                });
			}
			else
				Openlabs.Mgcxm.Internal.Logger.Error("Disconnected from database! Expected disconnect.");
		}

		public static void SendMessage(GatewayMessage message, Action<GatewayMessage> onMessage = null)
		{
			// The handler removes itself on the first message with the same id, and lets others pass.
			if (onMessage != null)
			{
				EventHandler<WebSocketSharp.MessageEventArgs> handler = null;
				handler = delegate (object sender, WebSocketSharp.MessageEventArgs args)
				{
					var decodedMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<GatewayMessage>(args.Data);
					if (decodedMessage.id == message.id)
					{
						socketConnection.OnMessage -= handler;
						onMessage(decodedMessage);
					}
				};
				socketConnection.OnMessage += handler;
			}
			// The JSON goes out as UTF-8 bytes, which WebSocketSharp sends as a binary frame.
			socketConnection.Send(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(message)));
		}

		public static async Task DisconnectAsync()
		{
			// Marks the close as expected before closing, so the close handler does not reconnect.
			actualDisconnect = true;
			socketConnection.Close();
		}
	}
}
