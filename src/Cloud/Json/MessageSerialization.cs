/*
 * Data objects for gifts, session join results and player messages. Two factories build a gift
 * either for an avatar item or for an equipment skin.
 */
using Openlabs.Mgcxm;
using Openlabs.Mgcxm.Assets;
using System;

namespace SolneZo.Cloud.Json
{
	public sealed class OpenlabGift : ObjectDTO
	{
		public long id;
		public string message;
		public string avatarItemDesc;

		public string equipmentPrefabName;
		public string equipmentModificationGuid;

		public OpenlabGiftRarity giftRarity;
		public int giftContext;

		/// <summary>
		/// Gets a random id from Random.Range(10000, 10000000) with no check against existing
		/// gifts, and blanks the equipment fields because this gift is an avatar item.
		/// </summary>
		public static OpenlabGift CreateAvatarItem(OpenlabGiftRarity rarity, int context, string avatarItemDesc, string message)
		{
			return new OpenlabGift
			{
				id = Openlabs.Mgcxm.Common.Random.Range(10000, 10000000),
				message = message,
				avatarItemDesc = avatarItemDesc,
				equipmentPrefabName = "",
				equipmentModificationGuid = "",
				giftRarity = rarity,
				giftContext = context
			};
		}

		/// <summary>
		/// The reverse of CreateAvatarItem: the avatar description is blank and the equipment
		/// prefab and modification are set.
		/// </summary>
		public static OpenlabGift CreateEquipmentSkin(OpenlabGiftRarity rarity, int context, string equipmentPrefabName, string equipmentModificationGuid, string message)
		{
			return new OpenlabGift
			{
				id = Openlabs.Mgcxm.Common.Random.Range(10000, 10000000),
				message = message,
				avatarItemDesc = "",
				equipmentPrefabName = equipmentPrefabName,
				equipmentModificationGuid = equipmentModificationGuid,
				giftRarity = rarity,
				giftContext = context
			};
		}
	}

	/// <summary>
	/// Pairs the outcome of a join with the session joined.
	/// </summary>
	public sealed class OpenlabJoinResponse : ObjectDTO
	{
		public OpenlabGameSessionJoinResult result;
		public OpenlabGameSession gameSession;
	}

	public sealed class OpenlabMessage : ObjectDTO
	{
		public string type;
		public long fromPlayerId;
		public long time;
		public string content;
	}
}
