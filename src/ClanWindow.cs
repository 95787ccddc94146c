/*
 * Clan window kept as a static instance; it hides at once and is centered on wake, and it hides
 * itself whenever ChatWindow fires WINDOW_SHOW on opening.
 */
using UnityEngine;

public class ClanWindow : BasicWindow {

	public static ClanWindow instance;

	public ClanTabManager manager;
	
	protected override void Awake () {
		instance = this;
		base.Awake();
		GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
		HideWindow(true);
		events.UIEventSystem.AddEventListener(events.UIEvent.WINDOW_SHOW, events.UIWindow.CHAT, delegate(events.UIWindow win, object obj) {
			HideWindow();
		});
	}

	public override void ShowWindow () {
		base.ShowWindow ();
	}
}
