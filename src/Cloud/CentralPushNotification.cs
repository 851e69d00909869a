/*
 * Holds a push notification as two strings: id, for which the constants below give known values,
 * and msg, a JSON payload that Json.NET fills in through the private constructor.
 * IsPushNotificationMessage tells such messages apart by their data keys, and CastMsg turns the
 * payload into a caller-chosen type.
 */
using Newtonsoft.Json;
using SolneZo.Core.Crypto;
using System;

namespace SolneZo.Cloud {
    public readonly struct CentralPushNotification {
        public const string HelloAcknowledged = "HelloAcknoledged";
        public const string RelationshipChanged = "RelationshipChanged";
        public const string MessageReceived = "MessageReceived";
        public const string BanishmentStatusChanged = "BanishmentStatusChanged";
        public const string ProgressionChanged = "ProgressionChanged";
        public const string SubscriptionProfileChanged = "SubscriptionProfileChanged";

        public readonly string id;
        public readonly string msg;

        [JsonConstructor]
        private CentralPushNotification(string id, string msg) {
            this.id  = id;
            this.msg = msg;
        }

        /// <summary>
        /// Reads message.data directly, so a message whose data dictionary is null throws instead
        /// of returning false.
        /// </summary>
        public static bool IsPushNotificationMessage(CentralGatewayMessage message) {
            return message.data.ContainsKey("id") && message.data.ContainsKey("msg");
        }

        public static CentralPushNotification Create(
            string id,
            string msg
        ) => new CentralPushNotification(id, msg);

        /// <summary>
        /// Deserializes msg as JSON into T with Json.NET, and throws before that step when msg is
        /// null.
        /// </summary>
        public T CastMsg<T>() {
            if (this.msg == null) {
                throw new Exception("Cannot cast data because it is null");
            }

            return JsonConvert.DeserializeObject<T>(this.msg);
        }
    }
}
