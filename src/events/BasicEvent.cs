/*
 * Game-wide events passed through BasicEventSystem.
 */
namespace events{
	[System.Serializable]
	public enum BasicEvent {
		UPDATED_PLAYER_INFO,
		LEAVE_CLAN,
		UPDATED_CLAN_INFO,
		CLAN_CREATE_ERROR,
		START_PLAYING,
		END_PLAYING,
		JOINED_ROOM,
		DISCONNECTED,
	}
}
