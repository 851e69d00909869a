/*
 * Data objects for avatar, avatar item, banishment, server config and equipment records. Most bind
 * PascalCase JSON keys to their members through JsonProperty.
 */
using Newtonsoft.Json;
using Openlabs.Mgcxm.Assets;

namespace SolneZo.Cloud.Json
{
	public class OpenlabAvatar : ObjectDTO
	{
		[JsonProperty("OutfitSelections")]
		public string OutfitSelections { get; set; }
		[JsonProperty("FaceFeatures")]
		public string FaceFeatures { get; set; }
		[JsonProperty("SkinColor")]
		public string SkinColor { get; set; }
		[JsonProperty("HairColor")]
		public string HairColor { get; set; }
	}

	public class OpenlabAvatarItem : ObjectDTO
	{
		/// <summary>
		/// Copies only the gift's avatar item description; a new item always starts at unlocked
		/// level 1.
		/// </summary>
		public static OpenlabAvatarItem CreateFromGift(OpenlabGift gift)
		{
			return new OpenlabAvatarItem()
			{
				AvatarItemDesc = gift.avatarItemDesc,
				UnlockedLevel = 1
			};
		}

		[JsonProperty("AvatarItemDesc")]
		public string AvatarItemDesc { get; set; }

		[JsonProperty("UnlockedLevel")]
		public int UnlockedLevel { get; set; }
	}

	/// <summary>
	/// Has no attributes, so its fields serialize under their own lowercase names.
	/// </summary>
	public class OpenlabBanishment
	{
		public int category;
		public int duration;
		public string message;
		public long gameSessionId;
		public bool isBan;
	}

	public class OpenlabConfig : ObjectDTO
	{
		[JsonProperty("MessageOfTheDay")]
		public string MessageOfTheDay { get; set; }
		[JsonProperty("CdnBaseUri")]
		public string CdnBaseUri { get; set; }
		[JsonProperty("MaxLevels")]
		public int MaxLevels { get; set; }
		/// <summary>
		/// Free-form key to value settings; both sides are strings, so typed values need parsing by
		/// the reader.
		/// </summary>
		[JsonProperty("ConfigTable")]
		public System.Collections.Generic.Dictionary<string, string> ConfigTable { get; set; }
	}

	public class OpenlabEquipmentItem : ObjectDTO
	{
		/// <summary>
		/// The attributes map these camelCase fields to PascalCase JSON keys.
		/// </summary>
		[JsonProperty("PrefabName")]
		public string prefabName;
		[JsonProperty("ModificationGuid")]
		public string modificationGuid;

		[JsonProperty("UnlockedLevel")]
		public int unlockedLevel;

		[JsonProperty("Favorited")]
		public bool favorited;
	}
}
