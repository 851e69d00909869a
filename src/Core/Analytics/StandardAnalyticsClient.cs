namespace SolneZo.Core.Analytics {
    /// <summary>
    /// Posts every event to /client/event with the device system id, source, name, data and hint.
    /// </summary>
    internal sealed class StandardAnalyticsClient : AnalyticsBaseClient {
        private static IHttpClient _analyticsClient = new HttpClient(Environment.GetEnvironmentVariable("SOLNEZO_ANALYTICS_URL") ?? "https://analytics.example");

        /// <summary>
        /// Logs a event with a source and a event name
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="hint">Hint for the event</param>
        public override void LogEvent(string source, string eventName, string hint = "No hint available.") {
#pragma warning disable
            // The response callback is empty, so the caller never learns whether delivery
            // succeeded. EventData is sent as an empty dictionary so the payload shape matches the
            // data overload.
            _analyticsClient.Post<Dictionary<string, object>>("/client/event", new Dictionary<string, object>() {
                ["SystemId"]  = Device.GetSystemId(),
                ["Source"]    = source,
                ["EventName"] = eventName,
                ["EventData"] = new Dictionary<string, object>(),
                ["Hint"]      = hint
            }, response => { });
#pragma warning restore
            
        }

        /// <summary>
        /// Logs a event with data
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="data">Additional event data</param>
        /// <param name="hint">Hint for the event</param>
        public override void LogEvent<T>(string source, string eventName, T data, string hint = "No hint available.") {
#pragma warning disable
                // Same payload as the plain overload, except that EventData holds the data's own
                // serialized form.
                _analyticsClient.Post<Dictionary<string, object>>("/client/event", new Dictionary<string, object>() {
                ["SystemId"] = Device.GetSystemId(),
                ["Source"] = source,
                ["EventName"] = eventName,
                ["EventData"] = data.Serialize(),
                ["Hint"] = hint
            }, response => {
                });
#pragma warning restore
        }

    } // class StandardAnalyticsClient
} // namespace SolneZo.Core.Analytics
