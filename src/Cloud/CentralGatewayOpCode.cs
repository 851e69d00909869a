namespace SolneZo.Cloud
{
	/// <summary>
	/// The op codes of the central gateway's messages, sent as numbers under "op".
	/// </summary>
	public enum CentralGatewayOpCode
	{
		Identify,
		Hello,
		Heartbeat,
		HeartbeatAck
	}
}
