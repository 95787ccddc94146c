/*
 * Windows that fire UIEvents. Values stay below 1000, see UIEventSystem.getHash.
 */
namespace events{
	[System.Serializable]
	public enum UIWindow {
		CHAT,
		GAME_START_PANEL,
	}
}
