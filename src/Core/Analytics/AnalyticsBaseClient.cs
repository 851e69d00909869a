namespace SolneZo.Core.Analytics {

    /// <summary>
    /// Analytics base client
    /// </summary>
    public abstract class AnalyticsBaseClient {
        /// <summary>
        /// Logs a event with a source and a event name
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="hint">Hint for the event</param>
        public abstract void LogEvent(string source, string eventName, string hint = "No hint available.");

        /// <summary>
        /// Logs a event with data
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventName">Event name</param>
        /// <param name="data">Additional event data</param>
        /// <param name="hint">Hint for the event</param>
        public abstract void LogEvent<T>(string source, string eventName, T data, string hint = "No hint available.") where T : IAnalyticsSerializable;
    } // abstract class AnalyticsBaseClient
}
