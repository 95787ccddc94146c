/*
 * Friend request popup opened from a leaderboard entry or from chat. It fills a preview row, an
 * editable tag field prefilled with the nick, and the target id. Send relays the request to the
 * game server and, for chat-origin requests, also over the chat socket.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestFriendPopup : MonoBehaviour {

	private static RequestFriendPopup instance;

	public LeaderBoardEntry entry;

	public InputField tagInput;
	private static int playerId;
	/// <summary>
	/// Decides whether Send also goes through ChatWindow, and is passed along in the request.
	/// </summary>
	private static bool isFromChat;

	void Awake() {
		instance = this;
		Close ();
		GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Copies what the leaderboard entry already shows, including its level color.
	/// </summary>
	public static void Show(LeaderBoardEntry selected) {
		instance.entry.text.text = selected.nick;
		instance.entry.levelText.text = selected.levelText.text;
		instance.tagInput.text = selected.nick;
		instance.entry.levelImage.color = selected.levelImage.color;
		playerId = selected.playerId;
		isFromChat = false;
		instance.gameObject.SetActive (true);
	}

	public static void Show(string nick, int level, int playerId) {
		instance.entry.text.text = nick;
		instance.entry.levelText.text = level.ToString();
		instance.tagInput.text = nick;
		// The level color is computed here because chat supplies only the level number.
		instance.entry.levelImage.color = ColorUtils.GetPlayerLevelColor(level);
		RequestFriendPopup.playerId = playerId;
		isFromChat = true;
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

	public void Send() {
		if (isFromChat) {
			ChatWindow.SendFriendRequest(playerId);
		}
		NetworkManager.Instance.SendPacket(new RequestAddFriend(playerId, tagInput.text, isFromChat));
		gameObject.SetActive (false);
	}
}
