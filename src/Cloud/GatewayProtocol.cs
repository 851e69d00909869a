namespace SolneZo.Cloud
{
	/// <summary>
	/// The kinds of the database gateway's messages, sent as numbers under "conn".
	/// </summary>
	public enum GatewayProtocol
	{
		Hello
	}

	public enum DatabaseQueryType { }

	public enum ApiRequestMethod { }

	public enum ApiResponseStatus { }
}
