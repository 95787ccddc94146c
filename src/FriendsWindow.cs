/*
 * Friends window kept as a static instance; it hides at once on wake and hides again when the chat
 * opens. Show also refreshes its tab manager.
 */
using UnityEngine;

public class FriendsWindow : BasicWindow {

	public static FriendsWindow instance;

	public FriendsTabManager manager;

	protected override void Awake () {
		instance = this;
		base.Awake();
		GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
		HideWindow(true);
		events.UIEventSystem.AddEventListener(events.UIEvent.WINDOW_SHOW, events.UIWindow.CHAT, delegate(events.UIWindow win, object obj) {
			HideWindow();
		});
	}

	public void Show() {
		base.ShowWindow();
		manager.Refresh();
	}
}
