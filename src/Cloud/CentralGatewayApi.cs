/*
 * Keeps one WebSocket connection to a central gateway, identifies the client to it and matches
 * each reply to the message it answers by sequence number. ConnectAsync replaces any old socket,
 * sends Identify and waits for Hello, which marks the identify as acknowledged and supplies the
 * heartbeat interval. On success it starts a background loop that sends Heartbeat messages.
 * SendMessage either starts a background reconnect or passes the message to InternalSendMessage.
 * InternalSendMessage stamps the next sequence under the queue lock and registers the reply
 * waiter, which the socket's message handler later runs and removes.
 */
using Openlabs.Mgcxm;
using Openlabs.Mgcxm.Internal;
using SolneZo.Core;
using SolneZo.Core.Static;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebsocketClient = WebSocketSharp.WebSocket;

namespace SolneZo.Cloud
{
	public static class CentralGatewayApi
	{
		/// <summary>
		/// Read once when the class is first used; the environment variable overrides the built-in
		/// gateway address.
		/// </summary>
		private static readonly string CENTRAL_URL = Environment.GetEnvironmentVariable("SOLNEZO_CENTRAL_URL") ?? "ws://gateway.service.example/";
		/// <summary>
		/// Sequence given to the next outgoing message; it is read and advanced only inside the
		/// queue lock in InternalSendMessage.
		/// </summary>
		private static int _lastMessageSequence = 0;
		/// <summary>
		/// Counts reconnects started by SendMessage; a reconnect is only started while it is below
		/// 3, and any send that goes out resets it to 0.
		/// </summary>
		private static int _messageResendRetryCount = 0;
		/// <summary>
		/// Passed to SetForIndex for every waiter queued by InternalSendMessage.
		/// </summary>
		private static int _currIndex = 0;
		private static int NextCurrentIndex => _currIndex + 1;
		private static string _version = "CG1";
		private static string _gameVersion = null;
		private static string _appVersion = null;
		private static long _heartbeatInterval = 0;

		/// <summary>
		/// Pause in milliseconds that SendMessage holds after each send before it returns.
		/// </summary>
		private static int _messageCooldownDelay = 850;
		/// <summary>
		/// Reply waiters not yet answered; the list also serves as the lock that guards socket
		/// replacement and each send.
		/// </summary>
		private static List<WaitForMessageOptions> _messageQueue = new List<WaitForMessageOptions>();
		/// <summary>
		/// Waiters that matched a reply are collected here during dispatch and then taken out of
		/// the queue.
		/// </summary>
		private static List<WaitForMessageOptions> _messagesToDelete = new();

		public static string Version => _version;
		public static WebSocketSharp.WebSocket SocketConnection => _socketConnection;

		private static WebSocketSharp.WebSocket _socketConnection;
		/// <summary>
		/// Reads the socket directly, so it needs ConnectAsync to have created one first.
		/// </summary>
		public static bool Connected => _socketConnection.ReadyState == WebSocketSharp.WebSocketState.Open;
		public static string ErrorMessage { get; private set; }
		public static bool Disconnected { get; private set; }
		private static bool _acknowledgedIdentify = false;
		private static bool _isOnMessageCooldown = false;
		/// <summary>
		/// True only once the Hello handler has run and the socket is still open.
		/// </summary>
		public static bool ConnectedAndReady => (Connected && _acknowledgedIdentify);

		public static async Task<bool> ConnectAsync(string gameVersion, string appVersion)
		{
			// A fresh socket is created on every call, including reconnects, one call at a time;
			// the previous one is closed first, with its handlers detached, and the last close is
			// forgotten.
			lock (_messageQueue)
			{
				if (_socketConnection != null)
				{
					_socketConnection.OnMessage -= SocketConnection_OnMessage;
					_socketConnection.OnClose -= SocketConnection_OnClose;
					_socketConnection.Close();
				}
				_socketConnection = new WebSocketSharp.WebSocket(CENTRAL_URL);
				_socketConnection.OnMessage += SocketConnection_OnMessage;
				_socketConnection.OnClose += SocketConnection_OnClose;
				Disconnected = false;
			}
			_appVersion = appVersion;
			_gameVersion = gameVersion;
			_socketConnection.Connect();
			// Polls ConnectedAndReady through TaskEx.WaitUntil with the given interval and limit
			// before Identify goes out.
			await TaskEx.WaitUntil(() => ConnectedAndReady, 25, 4000);

			// The intents value travels as the enum's integer written as a string, because the
			// payload is a string-to-string map.
			await SendMessage(CentralGatewayOpCode.Identify, new Dictionary<string, string>
			{
				{ "gameVersion", _gameVersion },
				{ "appVersion", _appVersion },
				{ "version", Version },
				{ "device_id", Device.GetSystemId() },
				{ "intents", $"{(int)Intents.COMMUNICATIONS}" }
			}, new WaitForMessageOptions
			{
				opCode = CentralGatewayOpCode.Hello,
				handler = (CentralGatewayMessage message) =>
				{
					_acknowledgedIdentify = true;
					Logger.Warning(string.Format("Hello message received. ConnectedAndReady = {0}", ConnectedAndReady));
					// Saved so the heartbeat loop started below can pace itself from the server's
					// value.
					_heartbeatInterval = message.Get(MessageParsers.IntParser, "heartbeat_interval");
				}
			});
			// Gives a close event arriving just after the handshake time to set Disconnected
			// before the check below.
			await Task.Delay(500);

			if (!ConnectedAndReady || Disconnected)
			{
				Logger.Error($"Failed to connect to {Version}. Is there a misconfiguration?");
				return false;
			}
			else
			{
				Logger.Warning($"Connected to {Version}.");
				// The heartbeat loop is not awaited, so ConnectAsync returns while it keeps
				// running in the background until this socket is no longer open.
				Task.Run(async () => 
				{ 
					await UpdateSession(_heartbeatInterval);
				});
				return true;
			}
		}

		private static async Task UpdateSession(long heartbeatIntervalMs)
		{
			// Heartbeats go out at half the server's interval, e.g. 30000 ms gives a heartbeat
			// every 15000 ms.
			int delayMs = (int)(heartbeatIntervalMs / 2);
			// The loop holds this socket rather than the field, so it ends when this socket closes
			// even if a reconnect has replaced it.
			var socket = _socketConnection;
			await Task.Delay(delayMs);
			while (socket.ReadyState == WebSocketSharp.WebSocketState.Open)
			{
				Logger.Debug("[Heartbeat] ---> Sent heartbeat request");
				// Not awaited and bypasses SendMessage, so heartbeats skip the cooldown and never
				// wait for their acknowledgement.
				InternalSendMessage(CentralGatewayOpCode.Heartbeat, null, new WaitForMessageOptions
				{
					opCode = CentralGatewayOpCode.HeartbeatAck,
					handler = (CentralGatewayMessage message) =>
					{
						Logger.Warning("[Heartbeat] ---> Acknowledgement received");
					}
				});
				await Task.Delay(delayMs);
			}
		}

		private static void SocketConnection_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
		{
			Logger.Warning($"Central connection closed. Code = {e.Code}, Reason = {e.Reason}");
			// Keeps the server's close reason for callers to read after Disconnected turns true.
			ErrorMessage = e.Reason;
			Disconnected = true;
		}

		private static void SocketConnection_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
		{
			CentralGatewayMessage message = Newtonsoft.Json.JsonConvert.DeserializeObject<CentralGatewayMessage>(e.Data);
			if (_messageQueue.Count > 0)
			{
				// Senders add to the queue from other threads, so it is read and changed under its lock.
				WaitForMessageOptions[] pending;
				lock (_messageQueue)
					pending = _messageQueue.ToArray();
				foreach (var optionReq in pending)
				{
					// A reply carries the sequence of the message it answers; every waiter with
					// that sequence gets the message.
					if (optionReq.sentMessage.sequence == message.sequence)
					{
						_messagesToDelete.Add(optionReq);
						// Waiting here blocks the socket's event thread until the handler
						// finishes, so replies are handled one at a time.
						optionReq.OnMessageReceived(message, () =>
						{
							Logger.Debug($"finished message recv 0x{message.GetMessageId().ToString("x2").PadLeft(8, '0')}");
						}).Wait();
					}
				}
				System.Threading.Thread.Sleep(250);
				try
				{
					lock (_messageQueue)
						foreach (var toDelete in _messagesToDelete)
							_messageQueue.Remove(toDelete);
				}
				catch (InvalidOperationException) { } // just wait for a next cycle
			}
		}

		/// <summary>
		/// Handles cooldown, wait for response handlers, and connecting if we're not currently connected.
		/// </summary>
		public static async Task SendMessage(CentralGatewayOpCode code, Dictionary<string, string> data, WaitForMessageOptions onMessageOptions)
		{
			// Every send, including Identify during ConnectAsync, is held back 500 ms first.
			await Task.Delay(500);
			try
			{
				// When not connected, the message is not sent in this call; only a reconnect is
				// started in the background, and SendMessage returns right away.
				if (!Connected && _messageResendRetryCount < 3)
				{
					Logger.Error($"You aren't connected to {Version}. You cannot make gateway messages.");
					Task.Run(async () =>
					{
						Logger.Info($"Reconnecting to {Version} and resending message.");
						var reconnected = await ConnectAsync(_gameVersion, _appVersion);
						if (!reconnected)
							Logger.Error($"Failed to reconnect. Attempt {(_messageResendRetryCount)+1} commencing.");
						_messageResendRetryCount++;
					});
				}
				else
				{
					_isOnMessageCooldown = true;
					await InternalSendMessage(code, data, onMessageOptions);
					await Task.Delay(_messageCooldownDelay);
					_isOnMessageCooldown = false;
					// A send that went out means the connection works, so the reconnect budget
					// starts over.
					_messageResendRetryCount = 0;
				}
			}
			catch (Exception e)
			{
				Logger.Exception("Failed to SendMessage", e);
			}
		}

		/// <summary>
		/// The sequence id increases incrementally for each message by 1.
		/// 
		/// Sends a message to the gateway.
		/// </summary>
		public static async Task InternalSendMessage(CentralGatewayOpCode code, Dictionary<string, string> data, WaitForMessageOptions onMessageOptions)
		{
			try
			{
				// One send at a time, so each message gets its own sequence.
				lock (_messageQueue)
				{
					// The message takes the current sequence, e.g. the first message sent gets 0
					// and the next gets 1.
					CentralGatewayMessage message = new()
					{
						opCode = code,
						data = data,
						sequence = _lastMessageSequence
					};
					// Stores the sent message on the waiter so OnMessage can compare sequences.
					onMessageOptions?.SetSentMsg(message);
					if (onMessageOptions != null)
					{
						onMessageOptions.SetForIndex(_currIndex);
						_messageQueue.Add(onMessageOptions);
					}
					// Sending inside the lock keeps the order on the wire the same as the sequence
					// order.
					_socketConnection.Send(Newtonsoft.Json.JsonConvert.SerializeObject(message));
					_lastMessageSequence++;
				}

				// A reply is waited for 4.5 seconds at most.
				if (onMessageOptions != null)
					await TaskEx.WaitUntil(() => !onMessageOptions.ShouldWait(), 25, 4500);
			}
			catch (Exception e)
			{
				Logger.Exception("Failed to SendMessage", e);
			}
		}
	}
}
