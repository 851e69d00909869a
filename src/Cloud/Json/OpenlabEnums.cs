/*
 * Two enums without named members, so their values come only from casts.
 */
namespace SolneZo.Cloud.Json
{
	public enum OpenlabGiftRarity { }

	public enum OpenlabGameSessionJoinResult { }
}
