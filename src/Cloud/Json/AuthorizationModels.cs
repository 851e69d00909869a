/*
 * Data objects for authorization: a ticket made of a type, a token and a list of named access
 * scopes, plus an identity record made of device, platform, access and guid values.
 */
using Newtonsoft.Json;
using Openlabs.Mgcxm.Assets;
using System;
using System.Collections.Generic;

namespace SolneZo.Cloud.Json
{
	public class AccessScope : ObjectDTO
	{
		[JsonProperty("Id")]
		public string Id { get; set; }
		[JsonProperty("FriendlyName")]
		public string FriendlyName { get; set; }
	}

	public class AuthorizationTicket : ObjectDTO
	{
		/// <summary>
		/// Shared placeholder ticket with type "invalid", an empty token and an empty scope list;
		/// it is one instance, so changes to it are seen everywhere.
		/// </summary>
		public static readonly AuthorizationTicket None = new()
		{
			Type = "invalid",
			Token = "",
			Scopes = new(0)
		};

		[JsonProperty("Type")]
		public string Type { get; set; }
		[JsonProperty("Token")]
		public string Token { get; set; }
		[JsonProperty("Scopes")]
		public List<AccessScope> Scopes { get; set; }
	}

	public class TokenId : ObjectDTO
	{
		[JsonProperty("deviceId")]
		public string deviceId;
		[JsonProperty("platformId")]
		public string platformId;
		[JsonProperty("accessId")]
		public string accessId;
		[JsonProperty("guid")]
		public string guid;
	}
}
