/*
 * Window events passed through UIEventSystem, together with a UIWindow.
 */
namespace events{
	[System.Serializable]
	public enum UIEvent {
		WINDOW_SHOW,
		WINDOW_CLOSE,
	}
}
