/*
 * Slide-in chat panel that keeps one WebSocket to a chat server for the selected room and turns
 * its JSON replies into chat lines, friend requests and clan invites. Connected stores the server
 * addresses and shows the room selectors the server lists. Open or a room click calls JoinRoom,
 * which drops any old socket and starts the Connect coroutine. Connect polls the socket each frame
 * until chatActive goes false, which Close and socket errors cause. PopupClicked fills a player
 * popup and keeps its player in static fields that Report, AddFriend and InviteToClan read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ChatWindow : MonoBehaviour {

	/// <summary>
	/// Set in Awake; every static method goes through it, so they need the component to have woken
	/// first.
	/// </summary>
	public static ChatWindow instance;

	public Image Back;
	public RectTransform ChatMain;

	public InputField input;

	public Text popupNickText;
	public GameObject popup;

	public GameObject social;

	public Transform chatRoot;
	
	public Button inviteToClanButton;

	/// <summary>
	/// Entries now shown, oldest first; AddMessage caps it and ClearChat empties it.
	/// </summary>
	private Queue<ChatEntry> activeMesssages = new Queue<ChatEntry>();
	/// <summary>
	/// Filled in Start from the child selectors and keyed by room; Connected shows or hides them by
	/// the server's list.
	/// </summary>
	private Dictionary<ClusterType, ChatRoomSelector> rooms = new Dictionary<ClusterType, ChatRoomSelector>();
	public GameObject RoomsSelector;
	public GameObject Disconnected, Connecting;

	/// <summary>
	/// Public so GameStartPanel.Online can leave the start panel alone while chat is open.
	/// </summary>
	public bool isClosed = true;
	/// <summary>
	/// True from the connect attempt until the receive loop should stop; setting it false ends
	/// Connect on its next frame.
	/// </summary>
	private bool chatActive;

	private WebSocket ws;
	/// <summary>
	/// Stored by Connected and read by Connect each time a room is joined.
	/// </summary>
	private string wsUri = string.Empty, wssUri = string.Empty;

	private float openTime = 0.5f;
	/// <summary>
	/// Off-screen anchored position that ChatMain starts at in Awake and slides back to on Close.
	/// </summary>
	private Vector3 closedPosition = new Vector3(-280, 0, 0);

	private ClusterType selectedRoom;
	/// <summary>
	/// Static so the popup's buttons act on the player last passed to PopupClicked.
	/// </summary>
	private static string selectedNick = string.Empty;
	private static int selectedUserId;
	private static int selectedLevel;
	private static string selectedMessage = string.Empty;

	/// <summary>
	/// Forces the hidden start state: a transparent backdrop, the panel parked at closedPosition
	/// and the popup at zero scale, so Open and PopupClicked can tween from there.
	/// </summary>
	private void Awake() {
		instance = this;
		Back.color = new Color (0, 0, 0, 0);
		Back.gameObject.SetActive (false);
		
		ChatMain.anchoredPosition3D = closedPosition;
		ChatMain.gameObject.SetActive (false);
		Connecting.SetActive (false);
		Disconnected.SetActive (false);
		
		popup.transform.localScale = Vector3.zero;
		popup.gameObject.SetActive (false);
		
		isClosed = true;
	}

	private void Start() {
		// Uses the saved cluster if a selector for it exists; otherwise it falls back to eu, which
		// must then have a selector or the dictionary lookup throws.
		selectedRoom = SettingsManager.desiredCluster;
		bool found = false;
		// Inactive children are included, so selectors hidden by Connected are still registered;
		// two selectors for one room make Add throw.
		foreach (ChatRoomSelector crs in GetComponentsInChildren<ChatRoomSelector>(true)) {
			rooms.Add (crs.room, crs);
			if (crs.room == selectedRoom) {
				found = true;
				RoomsSelector.transform.SetParent(crs.transform);
				RoomsSelector.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
		}

		if (!found) {
			selectedRoom = ClusterType.eu;
			RoomsSelector.transform.SetParent(rooms[selectedRoom].transform);
			RoomsSelector.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}


	#region Static calls

	/// <summary>
	/// Moves the highlight under the clicked selector, then reconnects to that room.
	/// </summary>
	public static void JoinRoom(ChatRoomSelector crs) {
		instance.RoomsSelector.transform.SetParent(crs.transform);
		instance.RoomsSelector.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		instance.JoinRoom(crs.room);
	}

	public static void Connected(string uri, string secureUri, string remoteRooms) {
		// Matches enum names exactly and case-sensitively, so "eu,us" shows the eu and us
		// selectors and hides the rest; spaces are not trimmed, so " us" would not match.
		string[] splitRooms = remoteRooms.Split(new char[] {','});
		foreach (ClusterType rr in instance.rooms.Keys) {
			instance.rooms[rr].gameObject.SetActive(true);
			if (Array.IndexOf(splitRooms, rr.ToString()) == -1) {
				instance.rooms[rr].gameObject.SetActive(false);
			}
		}

		instance.wsUri = uri;
		instance.wssUri = secureUri;
	}

	/// <summary>
	/// Each call resets the popup to zero scale and regrows it over 0.3 s, then queues a shrink
	/// after 5 s so the popup closes by itself.
	/// </summary>
	public static void PopupClicked(int accountId, string nick, string message, int level, int clanId, string clanTag) {
		LightTween.Stop (instance.popup.gameObject);
		selectedMessage = message;
		selectedUserId = accountId;
		selectedNick = instance.popupNickText.text = nick;
		selectedLevel = level;

		instance.popup.transform.localScale = Vector3.zero;
		instance.popup.gameObject.SetActive (true);
		
		// The invite button is shown when the local player leads a clan with a free slot, and its
		// Button component is enabled when the target's clanId is 0.
		instance.inviteToClanButton.enabled = clanId == 0;
		instance.inviteToClanButton.gameObject.SetActive (MyClanInfo.haveClan
		                                                 && MyClanInfo.leaderId == GameBoard.playerId
		                                                 && MyClanInfo.members.Count < MyClanInfo.maxMembers);

		LightTween.ScaleTo (instance.popup.gameObject, LightTween.Hash ("scale", Vector3.one,
		                                                               "time", 0.3f,
		                                                               "easetype", LightTween.EaseType.easeOutBack));
		instance.ClosePopup (5.0f);
	}

	/// <summary>
	/// These send helpers do nothing without a connected socket; each message is a
	/// JsonUtility-serialized object.
	/// </summary>
	public static void SendFriendRequest(int friendId) {
		if (instance.ws != null && instance.ws.IsConnected())
			instance.ws.Send(JsonUtility.ToJson(new FriendRequestOut(friendId, SettingsManager.nick)));
	}

	public static void AnswerFriend(int requesterId, bool accepted) {
		if (instance.ws != null && instance.ws.IsConnected())
			instance.ws.Send(JsonUtility.ToJson(
				new FriendAnswerOut(requesterId, SettingsManager.nick, accepted)));
	}

	public static void AnswerClan(int clanId, bool accepted) {
		if (instance.ws != null && instance.ws.IsConnected())
			instance.ws.Send(JsonUtility.ToJson(new ClanInviteAnswerOut(clanId, SettingsManager.nick, accepted)));
	}

	#endregion

	#region Popup stuff

	/// <summary>
	/// Reports the player and message stored by PopupClicked.
	/// </summary>
	public void Report() {
		if (instance.ws != null && instance.ws.IsConnected())
			ws.Send(JsonUtility.ToJson(new ChatReportOut(selectedUserId, selectedNick, selectedMessage)));
		ClosePopup (0.0f);
	}

	/// <summary>
	/// A player who is already a friend gets no request popup; the chat popup closes either way.
	/// </summary>
	public void AddFriend() {
		if (!FriendsHolder.IsFriend(selectedUserId))
			RequestFriendPopup.Show(selectedNick, selectedLevel, selectedUserId);
		ClosePopup (0.0f);
	}
	
	public void InviteToClan() {
		ClosePopup (0.0f);
		// Shows a local confirmation line, then sends the invite to the game server and also, if
		// connected, over the chat socket.
		AddMessage(new ChatMessageIn("Invitation for clan membership sent"));
		NetworkManager.Instance.SendPacket(new RequestClanInvite(selectedUserId));
		if (instance.ws != null && instance.ws.IsConnected())
			instance.ws.Send(JsonUtility.ToJson(new ClanInviteOut(selectedUserId, SettingsManager.nick)));
	}

	/// <summary>
	/// With delay 0 it closes a fully grown popup and returns on one that is mid-grow or already
	/// hidden; a positive delay, such as PopupClicked's 5 s, queues the shrink regardless. The
	/// popup is deactivated when the 0.3 s shrink completes.
	/// </summary>
	private void ClosePopup(float delay) {
		if (popup.transform.localScale != Vector3.one && delay == 0.0f) {
			return;
		}
		if (delay == 0.0f) {
			LightTween.Stop(popup.gameObject);
		}
		Action action = delegate() {
			popup.SetActive(false);
		};
		LightTween.ScaleTo (popup.gameObject, LightTween.Hash ("scale", Vector3.zero, 
		                                                      "time", 0.3f,
		                                                      "delay", delay,
		                                                      "easetype", LightTween.EaseType.easeInBack,
		                                                      "completeaction", action));
	}

	#endregion

	#region Show/Hide logic

	/// <summary>
	/// Reconnects to the selected room on every open and slides the panel and the social bar to
	/// zero over openTime; the WINDOW_SHOW event makes ClanWindow and FriendsWindow hide.
	/// </summary>
	public void Open() {
		isClosed = false;
		JoinRoom (selectedRoom);
		ChatMain.gameObject.SetActive (true);
		Back.gameObject.SetActive(true);

		LightTween.ColorTo(Back.gameObject, LightTween.Hash ("color", new Color (0, 0, 0, 0.5f),
		                                                    "time", openTime, "colortype", LightTween.ColorType.graphic));
		LightTween.MoveTo(ChatMain.gameObject, LightTween.Hash("position", Vector3.zero, "time", openTime, 
		                                                      "isrect", true, "easetype", LightTween.EaseType.easeOutBack));
		LightTween.MoveTo(social, LightTween.Hash("position", Vector3.zero, "time", openTime, 
		                                                        "isrect", true, "easetype", LightTween.EaseType.easeOutBack));

		events.UIEventSystem.FireEvent(events.UIEvent.WINDOW_SHOW, events.UIWindow.CHAT, null);
	}

	public void Close() {
		if (isClosed) {
			return;
		}

		// While the popup is up, Close dismisses it if fully grown and leaves the chat open, so a
		// second Close is needed to shut the window.
		if (popup.gameObject.activeSelf) {
			if (popup.transform.localScale == Vector3.one) {
				ClosePopup(0.0f);
			}
			return;
		}

		isClosed = true;
		// Ends the Connect loop, which then closes the socket and clears the chat.
		chatActive = false;
		
		LightTween.ColorTo(Back.gameObject, LightTween.Hash ("color", new Color (0, 0, 0, 0), 
		                                                    "time", openTime, "colortype", LightTween.ColorType.graphic));
		// OnComplete is called by name after the slide-out and deactivates the panel and the
		// backdrop.
		LightTween.MoveTo(ChatMain.gameObject, LightTween.Hash("position", closedPosition, "time", openTime, 
		                                                            "isrect", true, "easetype", LightTween.EaseType.easeInBack,
		                                                      "oncomplete", "OnComplete", "oncompletetarget", gameObject));
		LightTween.MoveTo(social, 
		                  LightTween.Hash("position", new Vector3(0, -100, 0), "time", openTime, 
		                                  "isrect", true, "easetype", LightTween.EaseType.easeInBack));
	}

	#endregion

	#region Communication 

	public void SendChatMessage() {
		string messageToOutput = input.text;
		messageToOutput = messageToOutput.Trim ();
		// Trimmed text under 2 characters is dropped and left in the field, so " a " becomes "a"
		// of length 1 and is not sent; text is also kept when there is no connection.
		if (messageToOutput.Length < 2 || ws == null || !ws.IsConnected())
			return;
		input.text = string.Empty;
		ws.Send (JsonUtility.ToJson(new ChatMessageOut(SettingsManager.nick, messageToOutput)));
	}

	/// <summary>
	/// Returns every active entry under chatRoot to the pool, not just the queued ones.
	/// </summary>
	private void ClearChat() {
		foreach (ChatEntry ce in chatRoot.GetComponentsInChildren<ChatEntry>(false)) {
			Spawner.Return(Spawner.Type.Chat, ce.gameObject);
		}
		activeMesssages.Clear ();
	}

	private void JoinRoom(ClusterType room) {
		selectedRoom = room;
		StopCoroutine("Connect");
		ClearChat();
		// A socket still connecting is closed too, so it is not left open beside the new one.
		if (ws != null) {
			ws.Close();
			ws = null;
			// Stopping all coroutines also ends the old Connect loop before its own cleanup can
			// run, which is why the socket is nulled here.
			StopAllCoroutines();
		}
		// Cleared so the new Connect does not stop at its "Already connected" check.
		chatActive = false;
		Disconnected.SetActive(false);
		Connecting.SetActive(true);
		// Started by name, so the StopCoroutine("Connect") above reaches it.
		StartCoroutine("Connect", room.ToString ());
	}

	private void OnComplete() {
		Back.gameObject.SetActive (false);
		ChatMain.gameObject.SetActive (false);
	}

	private void AddFriendRequest(FriendRequestIn fr) {
		if (FriendRequestPanel.instance.IsOpened()) {
			// While the request panel is already open, the new request is answered as busy with id
			// -1 instead of being shown.
			NetworkManager.Instance.SendPacket(new RequestAnswerFriend(-1, RequestAnswerFriend.BUSY));
		} else {
			FriendRequestPanel.instance.Open(fr);
		}
	}

	private void AddClanRequest(ClanInviteIn ci) {
		// Invites are ignored while the local account has a clan, and dropped while the request
		// panel is already open.
		if (GameBoard.accInfo.haveClan) {
			return;
		}
		if (FriendRequestPanel.instance.IsOpened()) {
		} else {
			FriendRequestPanel.instance.Open(ci);
		}
	}

	private void AddMessage(ChatMessageIn chatMessage) {
		GameObject spawn = Spawner.Spawn(Spawner.Type.Chat);
		ChatEntry ce = spawn.GetComponent<ChatEntry>();
		// Scale and position are reset because the object comes from the Spawner pool.
		ce.transform.localScale = Vector3.one;
		ce.transform.localPosition = Vector3.zero;
		ce.transform.SetAsFirstSibling();
		ce.Setup(chatMessage);

		activeMesssages.Enqueue(ce);
		// Past 50 entries the two oldest go back to the pool, so the 51st message leaves 49 on
		// screen.
		if (activeMesssages.Count > 50) {
			for (int i = 0; i < 2; ++i) { // Remove it faster then possible add
				Spawner.Return(Spawner.Type.Chat, activeMesssages.Dequeue().gameObject);
			}
		}
	}

	private IEnumerator Connect(string room) {
		// A second Connect while one is live only logs a warning.
		if (chatActive) {
			Debug.LogWarning("Already connected");
			yield break;
		}
		// The secure address is used whenever the server list gives one.
		ws = new WebSocket(new Uri(string.IsNullOrEmpty(wssUri) ? wsUri : wssUri));
		// Waits for the connect coroutine to finish; whether it succeeded is checked just below.
		yield return StartCoroutine(ws.Connect());
		chatActive = true;
		Connecting.SetActive(false);

		if (!ws.IsConnected()) {
			Disconnected.SetActive(true);
			chatActive = false;
			yield break;
		}
		// The first message names the room and carries the access token.
		ws.Send(JsonUtility.ToJson(new JoinRoomOut(room, SettingsManager.currentAccessToken)));
		while (chatActive) {
			// Drains every queued reply each frame, since RecvString gives null once nothing is
			// left. Each reply is parsed twice: first for its action field, then as the matching
			// type.
			string reply = ws.RecvString();
			while (reply != null) {
				BaseChatAction baseMessage = JsonUtility.FromJson<BaseChatAction>(reply);
				if (baseMessage.action == ChatMessageIn.ACTION) {
					AddMessage(JsonUtility.FromJson<ChatMessageIn>(reply));
				} else if (baseMessage.action == FriendRequestIn.ACTION) {
					AddFriendRequest(JsonUtility.FromJson<FriendRequestIn>(reply));
				} else if (baseMessage.action == ClanInviteIn.ACTION) {
					AddClanRequest(JsonUtility.FromJson<ClanInviteIn>(reply));
				} else {
					Debug.Log("Received unknown: " + reply);
				}
				reply = ws.RecvString();
			}
			// A socket error stops the loop after this frame and shows the disconnected marker.
			if (ws.Error != null) {
				Debug.LogError("Error: " + ws.Error);
				chatActive = false;
				Connecting.SetActive(false);
				Disconnected.SetActive(true);
			}
			yield return null;
		}
		// Reached when the loop ends by itself, not when JoinRoom has stopped the coroutine.
		chatActive = false;
		if (ws != null && ws.IsConnected()) {
			ws.Close();
			ws = null;
		}
		ClearChat();
	}

	#endregion

	private void Update() {
		// Spins the connecting icon at 150 degrees per second while it is shown.
		if (Connecting.activeSelf) {
			Connecting.transform.Rotate(new Vector3(0, 0, -150) * Time.deltaTime);
		}
	}
}
