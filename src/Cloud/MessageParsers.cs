/*
 * Handles gateway messages. MessageParsers supplies string-to-value converters, and
 * CentralGatewayMessage.Get applies one of them to a single entry of a message's data dictionary.
 * WaitForMessageOptions describes a wait for a reply with a given op code: its handler runs once a
 * received message with that op code passes the optional predicate. QueuedCentalGatewayMessage
 * bundles an outgoing op code and data with such options.
 */
using Newtonsoft.Json;
using Openlabs.Mgcxm.Internal;
using System;

namespace SolneZo.Cloud {
    public static class MessageParsers {
        /// <summary>
        /// Each property builds a new delegate on every read. The char and numeric parsers call the
        /// type's Parse, so empty, malformed or out-of-range text throws.
        /// </summary>
        public static Func<string, string> StringParser => (text) => text;
        public static Func<string, char> CharParser => (text) => char.Parse(text);
        public static Func<string, byte> ByteParser => (text) => byte.Parse(text);
        public static Func<string, short> ShortParser => (text) => short.Parse(text);
        public static Func<string, ushort> UShortParser => (text) => ushort.Parse(text);
        public static Func<string, int> IntParser => (text) => int.Parse(text);
        public static Func<string, uint> UIntParser => (text) => uint.Parse(text);
        public static Func<string, long> LongParser => (text) => long.Parse(text);
        public static Func<string, ulong> ULongParser => (text) => ulong.Parse(text);
        /// <summary>
        /// Expects the text to be a whole JSON object whose id and msg fields go to the struct's
        /// JsonConstructor.
        /// </summary>
        public static Func<string, CentralPushNotification> PushNotificationParser => (text) => {
            return JsonConvert.DeserializeObject<CentralPushNotification>(text);
        };
    }

    public class CentralGatewayMessage {
        [JsonProperty("op")]
        public CentralGatewayOpCode opCode;

        [JsonProperty("d")]
        public Dictionary<string, string> data;

        [JsonProperty("s")]
        public int sequence;

        [JsonIgnore]
        private int _hash;


        /// <summary>
        /// Passes the stored string for key to parserFunc. For example,
        /// Get(MessageParsers.IntParser, "x") on data {"x": "42"} returns 42. A missing key throws
        /// here, and a parse failure throws from inside parserFunc.
        /// </summary>
        public T Get<T>(Func<string, T> parserFunc, string key) {
            if (this.data.ContainsKey(key)) {
                return parserFunc.Invoke(this.data[key]);
            } else {
                throw new Exception("Cannot parse data");
            }
        }

        /// <summary>
        /// Computes the value once and caches it in _hash, so later calls return it even if the
        /// fields have changed. The data part is the dictionary's reference hash, not its contents.
        /// Int addition wraps on overflow in the default unchecked context, and a sum of exactly 0
        /// is recomputed on the next call.
        /// </summary>
        public int GetMessageId() {
            var opCodeHash = opCode.GetHashCode();
            var dataHash = (this.data ?? new Dictionary<string, string>()).GetHashCode();
            var sequenceHash = sequence.GetHashCode();

            if (_hash == 0) {
                _hash = opCodeHash + dataHash + sequenceHash;
            }

            return _hash;
        }
    }

    public class QueuedCentalGatewayMessage {
        public CentralGatewayOpCode opCode;
        public Dictionary<string, string> data;
        public WaitForMessageOptions messageOptions;
    }

    public class WaitForMessageOptions {
        public CentralGatewayOpCode opCode;
        public Func<CentralGatewayMessage, bool> messagePred;
        public Action<CentralGatewayMessage> handler;
        public CentralGatewayMessage sentMessage;
        private int _forIndex;
        /// <summary>
        /// Starts true and is cleared once a matching message reaches handler, so later messages
        /// with the same op code are then ignored.
        /// </summary>
        private bool _shouldWait = true;



        public WaitForMessageOptions() {

        }

        public bool ShouldWait() {
            return this._shouldWait;
        }

        internal void SetSentMsg(CentralGatewayMessage message) {
            this.sentMessage = message;
        }

        /// <summary>
        /// Acts only when the op code matches and the wait is still open. It calls completed at
        /// once, before the predicate is looked at, then checks the predicate after a 500 ms delay.
        /// With no predicate, or a passing one, the wait closes and handler runs. A failing
        /// predicate leaves the wait open for the next message. Exceptions are logged, then thrown
        /// again.
        /// </summary>
        internal async Task OnMessageReceived(
            CentralGatewayMessage message,
            Action completed
        ) {
            try {
                Logger.Debug("_shouldWait = " + this._shouldWait.ToString());
                if (message.opCode == opCode && this._shouldWait) {
                    completed();

                    Logger.Debug("completed");
                    await Task.Delay(500);
                    Logger.Debug("passed _shouldWait = " + this._shouldWait.ToString());

                    if (messagePred != null
                        && messagePred(message)
                    ) {
                        Logger.Debug("messagePred passed = " + message.GetMessageId().ToString());

                        _shouldWait = false;
                        Logger.Debug("_shouldWait = " + this._shouldWait.ToString());

                        handler(message);
                    } else if (messagePred == null) {
                        _shouldWait = false;
                        Logger.Debug("_shouldWait = " + this._shouldWait.ToString());

                        handler(message);
                    }
                }
            } catch (Exception ex) {
                Logger.Exception("Failed to handle OnMessageReceive", ex);
                throw ex;
            }
        }
        public void SetForIndex(int forIndex) {
            this._forIndex = forIndex;
        }
    }
}
