/*
 * Main menu panel with the nick field, the play, spectate and social buttons, and the reconnect
 * countdown. Its controls stay disabled from Awake until OnRoomJoinEnd, and a repeating check
 * relabels the play button as connect when the server list panel wants a reconnect. A disconnect
 * or a lost network hides the listed windows and runs TickReconnect, which downloads the server
 * list, then connects or retries. Showing the panel commits and resets the score, and showing or
 * hiding fires UI events for the other windows.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameStartPanel : BasicWindow {

	public InputField NickInput;
	public Text Title;
	public Button[] ControlButtons;
	public BasicWindow[] windowsToHide;
	public Text playButtonText;
	/// <summary>
	/// Set by OnPlayClick before a deliberate disconnect, so OnDisconnected counts down 1 s instead
	/// of 5; OnDisconnected clears it after use.
	/// </summary>
	public static bool fastReconnect;
	public static bool friendClicked;
	public static GameStartPanel instance = null;

	/// <summary>
	/// Last state applied by CheckPlayButton, so the label is rewritten only when the state
	/// changes.
	/// </summary>
	private bool playButtonActsLikeConnect;

	public static GameStartPanel Instance {
		get { return instance; }
	}

	protected override void Awake () {
		instance = this;
		string sid = SettingsManager.uniqueDeviceId;
		base.Awake();
		EnableControls(false);
		RefreshNick();

		// Polls every 0.2 s, starting after 1 s.
		InvokeRepeating("CheckPlayButton", 1, 0.2f);

		// Battle controls are hidden each time the window begins to show.
		ShowBeginHandler += delegate() {
			HideBattleControls();
		};
	}

	void Start() {
		HideBattleControls();
	}

	public void RefreshNick() {
		string nick = SettingsManager.nick;
		if (nick != null) {
			NickInput.text = nick;
		}
	}

	public void HideBattleControls() {
		Joystick.Hide();
		FeedButton.Hide();
		SplitButton.Hide();
	}

	public void ShowBattleControls() {
		Joystick.Show();
		FeedButton.Show();
		SplitButton.Show();
	}

	public void OnNickChange() {
		SettingsManager.nick = NickInput.text;
	}

	public void OnPlayClick() {
		// When ClickPlay returns true a reconnect is wanted, so the current connection is dropped
		// and OnDisconnected reconnects quickly instead of a play request being sent.
		bool connect = ServersListPanel.Instance.ClickPlay();
		if (!connect) {
			Play ();
		} else {
			fastReconnect = true;
			NetworkManager.Instance.Disconnect();
		}
	}

	public void CheckPlayButton() {
		bool reconnectNeeded = ServersListPanel.Instance.IsReconnectNeeded();
		if (reconnectNeeded != playButtonActsLikeConnect) {
			playButtonActsLikeConnect = reconnectNeeded;
			if (reconnectNeeded) {
				playButtonText.text = TranslationManager.GetTranslation("@Main_Connect");
			} else {
				playButtonText.text = TranslationManager.GetTranslation("@Main_Play");
			}
		}
	}

	/// <summary>
	/// Refreshes the skin before reading its id, material and color into the play request along
	/// with the typed nick.
	/// </summary>
	private void Play () {
		SkinsManager.RefreshSkin ();

		int skinId = SkinsManager.GetSkinId();
		int matId = SkinsManager.GetMaterialId();
		Color32 color = SkinsManager.GetSkinColor ();
		NetworkManager.Instance.SendPacket(new RequestPlay(NickInput.text, skinId, matId, color));
	}

	public void OnSpectrateClick() {
		GameBoard.instance.Spectrate(true);
		HideWindow();
	}

	public void UnSpectrate() {
		// Acts only while spectating; leaving spectator mode shows the panel without changing its
		// title.
		if (!GameBoard.isSpectrator) {
			return;
		}
		GameBoard.instance.Spectrate(false);
		Show(string.Empty);
	}


	public void OnRatingsClick() {
		AchievementManager.GetInstance().ShowScoreLeaderBoard();
	}

	public static void NoNetworkConnnection() {
		EnableControls (false);
		HideWindows ();
		MarkerManager.instance.Stop ();

		// -1 clears the chosen server and room before the 5 s retry.
		SettingsManager.desiredServer = -1;
		SettingsManager.desiredRoom = -1;
		instance.StartCoroutine(instance.TickReconnect ("No connection to server, retry in ", 5, 0.0f));
	}

	public static void EnableControls(bool enable) {
		foreach (Button btn in instance.ControlButtons) {
			btn.interactable = enable;
		}
	}

	public static void HideWindows() {
		LoadingPopup.Hide();
		foreach (BasicWindow win in instance.windowsToHide) {
			win.HideWindow();
		}
	}

	public static void OnDisconnected() {
		EnableControls (false);
		HideWindows ();
		Show(string.Empty);
		// The 1 s retry applies only to the disconnect that OnPlayClick asked for.
		instance.StartCoroutine(instance.TickReconnect ("Disconnected, retry in ", fastReconnect ? 1 : 5, 0.0f));
		fastReconnect = false;
		instance.UnSpectrate();
	}

	public static void LongReconnect() {
		instance.StartCoroutine(instance.TickReconnect ("Retry in ", 5, 10.0f));
	}

	/// <summary>
	/// Waits for delay, then counts down once a second, so a count of 5 shows 4 through 0 sec over
	/// five seconds, and then downloads the server list. An error retries after 5 s with no
	/// countdown; no servers waits 10 s and counts 5 again through LongReconnect; NEED_UPDATE stops
	/// retrying and shows the update popup.
	/// </summary>
	private IEnumerator TickReconnect(string reconnectString, int reconnectCounter, float delay) {
		yield return new WaitForSeconds(delay);
		while (reconnectCounter-- > 0) {
			SetTitle (reconnectString + reconnectCounter + " sec");
			yield return new WaitForSeconds(1);
		}

		SetTitle ("Reconnecting...");
		StartCoroutine(GameBoard.instance.DownloadServerlist(delegate(GameBoard.ServerListState state, string message) {
			switch (state) {
			case GameBoard.ServerListState.SUCCESS:
				ServersHolder.ConnectToServer();
				break;
			case GameBoard.ServerListState.ERROR:
				SetTitle ("Error: " + message + ", reconnect in 5s");
				StartCoroutine(TickReconnect("Retry in ", 0, 5.0f));
				break;
			case GameBoard.ServerListState.NO_SERVERS:
				SetTitle ("All servers offline, please try later");
				LongReconnect();
				break;
			case GameBoard.ServerListState.NEED_UPDATE:
				UpdatePopup.Show();
				break;
			}
		}));
	}

	public static void OnRoomJoined() {
		instance.SetTitle("Connected. Loading playground...");
	}
	
	public static void OnRoomJoinEnd(int playersCount) {
		instance.SetTitle(string.Format(TranslationManager.GetTranslation("@Misc_RoomOnline"), playersCount));
		EnableControls(true);
	}

	public void SetTitle(string tit) {
		Title.text = tit;
	}

	public static void Hide(bool now=false) {
		instance.HideWindow(now);
	}

	/// <summary>
	/// Online counts show the panel only while chat is closed, so they do not pull the panel up
	/// over an open chat.
	/// </summary>
	public static void Online(int online) {
		if (ChatWindow.instance.isClosed) {
			Show (string.Format(TranslationManager.GetTranslation("@Misc_RoomOnline"), online));
		}
	}

	public static void Show(string title) {
		// Scores from 31 to 149999 are committed and stored as MaxScore when higher, so 200 over a
		// stored 150 gives 200; the score is reset either way, and an empty title keeps the
		// current one.
		int score = ScoreManager.GetScore ();
		if (score > 30 && score < 150000) {
			AchievementManager.GetInstance().CommitScore(score);
			int max = PlayerPrefs.GetInt("MaxScore", 0);
			PlayerPrefs.SetInt("MaxScore", Mathf.Max(score, max));
		}

		ScoreManager.Reset ();
		if (!string.IsNullOrEmpty(title)) {
			instance.SetTitle(title);
		}
		instance.ShowWindow();

	}

	/// <summary>
	/// Both overrides fire their event before calling the base method.
	/// </summary>
	public override void HideWindow (bool now = false) {
		events.UIEventSystem.FireEvent(events.UIEvent.WINDOW_CLOSE, events.UIWindow.GAME_START_PANEL, null);
		base.HideWindow(now);
	}

	public override void ShowWindow () {
		events.UIEventSystem.FireEvent(events.UIEvent.WINDOW_SHOW, events.UIWindow.GAME_START_PANEL, null);
		base.ShowWindow();
	}

	public void FriendsClick() {
		friendClicked = true;
		NetworkManager.Instance.SendPacket (new RequestFriendList ());
	}

	public void ClanClick() {
		ClanWindow.instance.ShowWindow ();
	}
}
