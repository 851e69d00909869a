/*
 * Two views of a game session: a public one, and an internal one that also tracks players, a room
 * code and a UGC flag. FromPublic and FromInternal copy the shared fields between them.
 */
using Openlabs.Mgcxm.Assets;
using System.Collections.Generic;

namespace SolneZo.Cloud.Json
{
    /// <summary>
    /// Only the room-code flag and the code itself.
    /// </summary>
    public sealed class OpenlabInternalGameSessionSettings
	{
		public bool isRoomcode;
		public string roomcode;
	}

	/// <summary>
	/// Session as kept on the server side, with the player list and room code that the public view
	/// leaves out.
	/// </summary>
	public sealed class OpenlabInternalGameSession : ObjectDTO
	{
		public long gameSessionId;
		public string regionId;
		public string photonRoomId;
		public long? eventId;
		public long? creatorPlayerId;
		public string name;
		public string activityLevelId;
		public bool privateRoom;

		public int players;
		public List<long> playerIds;

		public int maxCapacity;
		public bool isFull;
		public string roomcode;
		public bool isUgc;

		/// <summary>
		/// Starts with no players and an empty id list; roomcode and isUgc keep their defaults, so
		/// a caller sets them afterwards.
		/// </summary>
		public static OpenlabInternalGameSession FromPublic(OpenlabGameSession session)
		{
			return new OpenlabInternalGameSession
			{
				gameSessionId = session.gameSessionId,
				regionId = session.regionId,
				photonRoomId = session.photonRoomId,
				eventId = session.eventId,
				creatorPlayerId = session.creatorPlayerId,
				name = session.name,
				activityLevelId = session.activityLevelId,
				privateRoom = session.privateRoom,
				players = 0,
				playerIds = new(),
				maxCapacity = session.maxCapacity,
				isFull = session.isFull
			};
		}

		/// <summary>
		/// Compares case-insensitively by lowering both sides, e.g. "AbC" matches "abc"; throws if
		/// this session's roomcode or the argument is null.
		/// </summary>
		public bool IsRoomcode(string roomcode)
			=> this.roomcode.ToLower() == roomcode.ToLower();
	}

	public sealed class OpenlabGameSession : ObjectDTO
	{
		public long gameSessionId;
		public string regionId;
		public string photonRoomId;
		public long? eventId;
		public long? creatorPlayerId;
		public string name;
		public string activityLevelId;
		public bool privateRoom;

		public int maxCapacity;
		public bool isFull;

		/// <summary>
		/// Drops players, playerIds, roomcode and isUgc, so only the public fields reach the
		/// client.
		/// </summary>
		public static OpenlabGameSession FromInternal(OpenlabInternalGameSession session)
		{
			return new OpenlabGameSession
			{
				gameSessionId = session.gameSessionId,
				regionId = session.regionId,
				photonRoomId = session.photonRoomId,
				eventId = session.eventId,
				creatorPlayerId = session.creatorPlayerId,
				name = session.name,
				activityLevelId = session.activityLevelId,
				privateRoom = session.privateRoom,
				maxCapacity = session.maxCapacity,
				isFull = session.isFull
			};
		}
	}
}
