namespace SolneZo.Core.Analytics {

    /// <summary>
    /// Event data that the analytics clients can send
    /// </summary>
    public interface IAnalyticsSerializable {
        /// <summary>
        /// Gives the event data as the dictionary sent under EventData
        /// </summary>
        Dictionary<string, object> Serialize();
    } // interface IAnalyticsSerializable
}
