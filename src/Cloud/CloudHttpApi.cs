/*
 * Sends authorized HTTP GET and POST requests to the cloud API through one shared client, adding
 * an Authorization header with the access token from the database gateway's hello.
 */
using Openlabs.Mgcxm;
using Openlabs.Mgcxm.Internal;
using SolneZo.Cloud.Json;
using SolneZo.Core;

namespace SolneZo.Cloud
{
	public static class CloudHttpApi
	{
		/// <summary>
		/// Registers for the token when the class is first used; GatewayApi runs the callback at
		/// once if a token already exists.
		/// </summary>
		static CloudHttpApi()
		{
			GatewayApi.OnAccessToken(token => _accessToken = token);
		}

		public static void SendGet(string uri, OnResponseCallback onResponse, StringStringDictionary query = null)
		{
			// Sends the raw token as the header value, with no scheme prefix.
			httpClient.Get(uri, onResponse, query, new StringStringDictionary()
			{
				{ "Authorization", string.IsNullOrEmpty(_accessToken) ? "None" : _accessToken }
			});
		}

		public static void SendPost<T>(string uri, T postData, OnResponseCallback onResponse, StringStringDictionary query = null) where T : class
		{
			httpClient.Post(uri, postData, onResponse, query, new StringStringDictionary()
			{
				{ "Authorization", string.IsNullOrEmpty(_accessToken) ? "None" : _accessToken }
			});
		}

		/// <summary>
		/// Set from the database gateway's hello through GatewayApi.OnAccessToken; until then every
		/// request sends "None".
		/// </summary>
		private static string _accessToken;
		/// <summary>
		/// The environment variable overrides the built-in base address, read once when the class
		/// is first used.
		/// </summary>
		private static IHttpClient httpClient = new HttpClient(Environment.GetEnvironmentVariable("SOLNEZO_CLOUD_URL") ?? "https://cloudapi.service.example/");
	}
}
