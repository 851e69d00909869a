/*
 * JSON shapes exchanged with the database socket service: the message envelope, the hello request
 * and reply, database queries and API calls, each bound to lowercase keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SolneZo.Cloud
{
	/// <summary>
	/// id pairs a reply with its request in GatewayApi.SendMessage; data holds the payload as a
	/// nested JSON string rather than an object.
	/// </summary>
	public class GatewayMessage
	{
		[JsonProperty("id")]
		public string id;
		[JsonProperty("conn")]
		public GatewayProtocol conn;
		[JsonProperty("data")]
		public string data;
    }

	public class AuthorizedItem
	{
		[JsonProperty("token")]
		public string token;
		[JsonProperty("item")]
		public object item;
	}

	public class HelloRequest
	{
		[JsonProperty("deviceId")]
		public string deviceId;
		[JsonProperty("platformId")]
		public string platformId;
	}

	/// <summary>
	/// The token feeds GatewayApi.AccessToken after the hello reply.
	/// </summary>
	public class HelloAckResponse
	{
		[JsonProperty("serverMessage")]
		public string serverMessage;
		[JsonProperty("token")]
		public string token;
	}

	/// <summary>
	/// A query carries one key and value, while the response returns value as a list of strings
	/// with success and exists flags.
	/// </summary>
	public class DatabaseQuery
	{
		[JsonProperty("type")]
		public DatabaseQueryType type;
		[JsonProperty("table")]
		public string table;
		[JsonProperty("key")]
		public string key;
		[JsonProperty("value")]
		public string value;
	}

	public class DatabaseQueryResponse
	{
		[JsonProperty("type")]
		public DatabaseQueryType type;
		[JsonProperty("table")]
		public string table;
		[JsonProperty("key")]
		public string key;
		[JsonProperty("value")]
		public List<string> value;
		[JsonProperty("success")]
		public bool success;
		[JsonProperty("exists")]
		public bool exists;
	}

    /// <summary>
    /// extraData is an untyped object, so it serializes as whatever value is placed in it.
    /// </summary>
    public class ApiRequest
    {
        [JsonProperty("method")]
        public ApiRequestMethod method;
        [JsonProperty("api")]
        public string api;
        [JsonProperty("query")]
        public Dictionary<string, string> query;
        [JsonProperty("extraData")]
        public object extraData;
    }

    public class ApiResponse
    {
        [JsonProperty("api")]
        public string api;
        [JsonProperty("status")]
        public ApiResponseStatus status;
        [JsonProperty("content")]
        public string content;
    }
}
