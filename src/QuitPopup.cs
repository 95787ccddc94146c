/*
 * Quit confirmation popup reached through a static instance set in Awake, which also hides it and
 * centers it; Quit exits the application.
 */
using UnityEngine;

public class QuitPopup : MonoBehaviour {

	private static QuitPopup instance;

	void Awake() {
		instance = this;
		Close ();
		GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
	}

	public static void Show() {
		instance.gameObject.SetActive (true);
	}

	public static void Close() {
		instance.gameObject.SetActive (false);
	}

	public static bool Opened() {
		return instance.gameObject.activeSelf;
	}

	public void DoClose() {
		gameObject.SetActive (false);
	}
	
	public void Quit() {
		Application.Quit ();
	}
}
