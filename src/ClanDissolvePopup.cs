/*
 * Confirmation popup for dissolving the clan, reached through a static instance set in Awake,
 * which also hides it and centers it. Dissolve sends the request to the game server and hides the
 * popup.
 */
using UnityEngine;

public class ClanDissolvePopup : MonoBehaviour {

	private static ClanDissolvePopup instance;
	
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

	public void DoShow() {
		gameObject.SetActive (true);
	}

	public void Dissolve() {
		NetworkManager.Instance.SendPacket (new RequestDissolveClan ());
		Close ();
	}
}
