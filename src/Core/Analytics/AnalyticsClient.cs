namespace SolneZo.Core.Analytics {

    /// <summary>
    /// The main analytics client
    /// </summary>
    public static class AnalyticsClient {
        /// <summary>
        /// Defaults to the standard client. If this is null, every LogEvent call becomes a silent
        /// no-op.
        /// </summary>
        private static AnalyticsBaseClient _baseClient = new StandardAnalyticsClient();

        /// <summary>
        /// Logs a event with a source and a event name
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="hint">Hint for the event</param>
        public static void LogEvent(string source, string eventName, string hint = "No hint available.") {
            // Without a client the event is dropped and nothing is thrown.
            if (_baseClient == null)
                return;

            _baseClient.LogEvent(source, eventName, hint);
        }

        /// <summary>
        /// Logs a event with data
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="data">Additional event data</param>
        /// <param name="hint">Hint for the event</param>
        public static void LogEvent<T>(string source, string eventName, T data, string hint = "No hint available.") where T : IAnalyticsSerializable {
            if (_baseClient == null)
                return;

            _baseClient.LogEvent(source, eventName, data, hint);
        }
    }
}
