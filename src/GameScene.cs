/*
 * The first scene, built in code. Unity builds it from scene data; here this class creates the same
 * objects, with blank art. Roots, in the order they wake:
 *   Managers       network, accounts, purchases, ads, Spawner, mouse input, the board base with the
 *                  battle camera, the borders and the background
 *   FoodRoot, CellsRoot  where Spawner puts the world objects it makes
 *   Templates      the inactive objects Spawner clones (cell, virus, mass, food, list rows)
 *   Canvas         the battle controls, the start panel, chat, every window and popup, the tutorial UI
 *   TutorialLoader the inactive Battle root (GameBoard) and Tutorial root (arena and steps); its Start
 *                  turns on one of them
 * Each root is built inactive and then activated, so Awake/OnEnable run for a whole root at once in
 * hierarchy order and Start runs before the first frame, as on a scene load. Windows that hide
 * themselves in Awake keep their children asleep until first shown, as in Unity; objects whose Awake
 * other code needs early sit outside them or before them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds every scene object in code and wires the links between them. Builders hand objects to
/// each other through the static fields, so the order of calls in Build matters: a builder may only
/// read a field that an earlier builder has already set.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Stands in for the persistent UnityEvent call that scene data keeps on a Button or InputField of
	/// a list row: Instantiate copies it (runtime listeners are not copied), so every cloned row calls
	/// method on its own target.
	/// </summary>
	public class PersistentCall : MonoBehaviour
	{
		/// <summary>
		/// The component that receives SendMessage. Call sets it to the row's entry component,
		/// which sits on the row root, so in a cloned row it names the clone's entry.
		/// </summary>
		public Component target;
		public string method;

		/// <summary>
		/// Listeners are added when the object wakes, so each copy adds its own. Row templates are
		/// built inactive, so this runs for clones as they activate and never for a template that
		/// stays off. An object with neither a Button nor an InputField gets no listener; an object
		/// with both gets one on each.
		/// </summary>
		void Awake()
		{
			Button button = GetComponent<Button>();
			if (button != null)
			{
				// The lambda reads target and method when the click happens, not when Awake runs.
				button.onClick.AddListener(() => target.SendMessage(method));
			}
			InputField field = GetComponent<InputField>();
			if (field != null)
			{
				// The edited text is dropped, so the named method is called with no argument, the
				// same as for a click.
				field.onEndEdit.AddListener(text => target.SendMessage(method));
			}
		}
	}

	// Objects that one part of the scene refers to in another.
	static Mesh circle;
	/// <summary>
	/// Set in BuildManagers; later read by BuildHud, BuildLoader and BuildStartPanel, and given to
	/// the touch, joystick, coin and marker code.
	/// </summary>
	static Camera battleCamera;
	/// <summary>
	/// Set in BuildManagers and handed to SkinsManager in BuildShop, so the shop's skin code can
	/// reach the board background.
	/// </summary>
	static Renderer background;
	/// <summary>
	/// Set in BuildStartPanel; Build reads its PageRoot as the parent for server lines.
	/// </summary>
	static ServersListPanel servers;
	/// <summary>
	/// Set in BuildChat; Build reads chatRoot as the parent for chat lines.
	/// </summary>
	static ChatWindow chat;
	static FriendsWindow friends;
	static ClanWindow clan;
	static ClanPageUI clanPage;

	/// <summary>
	/// The order of steps is the order of dependencies. The shared circle mesh comes first because
	/// the background and the cell templates use it. BuildManagers then sets battleCamera and
	/// background for later builders. The chat and windows are built before the template wiring
	/// that reads their statics. Every root is activated only at the end.
	/// </summary>
	public static void Build()
	{
		// One mesh instance, shared by the background and every Cell, Virus and Mass template
		// through sharedMesh.
		circle = StandInShapes.Circle();
		GameObject managers = BuildManagers();
		// A new GameObject is active, so FoodRoot and CellsRoot exist awake from the start. They
		// hold no components and serve only as parents for what Spawner makes.
		Transform foodRoot = new GameObject("FoodRoot").transform;
		Transform cellsRoot = new GameObject("CellsRoot").transform;
		// The root is built inactive. Each template below is also set inactive on its own object,
		// so when this root turns on at the end, the templates still stay asleep.
		GameObject templates = Root("Templates", false);
		GameObject canvas = Root("Canvas", true);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		// The HUD is built first, so it comes first under Canvas. In uGUI, later siblings draw on
		// top and are hit first by raycasts, so the start panel, chat, windows and tutorial UI all
		// sit above the battle controls.
		BuildHud(canvas.transform, templates.transform);
		GameStartPanel start = BuildStartPanel(canvas.transform);
		BuildChat(canvas.transform);
		// BuildWindows returns the menu, friends and clan windows. The start panel keeps them so
		// it can hide them.
		start.windowsToHide = BuildWindows(canvas.transform);
		BuildTutorialUi(canvas.transform);
		GameObject loader = BuildLoader();

		Spawner spawner = managers.GetComponent<Spawner>();
		Transform t = templates.transform;
		// Each call writes the template and its parent into the same slot of two Spawner arrays,
		// indexed by the Type value.
		SetTemplate(spawner, Spawner.Type.Cell, PlayerTemplate(t), cellsRoot);
		SetTemplate(spawner, Spawner.Type.Virus, CellTemplate<VirusController>("Virus", t, true), cellsRoot);
		SetTemplate(spawner, Spawner.Type.Mass, CellTemplate<MassController>("Mass", t, false), cellsRoot);
		SetTemplate(spawner, Spawner.Type.Food, FoodTemplate(t), foodRoot);
		SetTemplate(spawner, Spawner.Type.Chat, ChatTemplate(t), chat.chatRoot);
		// One assignment chain stores the friend row in FriendsTabManager.entryPrefab and also
		// hands it to Spawner. New rows go under the friend list's contents node.
		SetTemplate(spawner, Spawner.Type.FriendEntry, friends.manager.entryPrefab = FriendTemplate(t), friends.manager.contents.transform);
		// The same clan member row goes to three places: the clan tab manager, the clan page and
		// Spawner. Its clones are parented to the page's member list.
		SetTemplate(spawner, Spawner.Type.ClanEntry, clan.manager.entryPrefab = clanPage.ClanEntryPrefab = ClanMemberTemplate(t), clanPage.Contents.transform);
		SetTemplate(spawner, Spawner.Type.ServerLine, ServerLineTemplate(t), servers.PageRoot.transform);

		// Managers wakes first, so every manager's Awake and OnEnable have run before any UI or
		// board object under Canvas or TutorialLoader wakes.
		managers.SetActive(true);
		templates.SetActive(true);
		canvas.SetActive(true);
		// The loader comes last. Its Battle and Tutorial children stay off, because their own
		// active flag is false.
		loader.SetActive(true);
	}

	/// <summary>
	/// The cast makes the enum value an array index. Both arrays must be at least that long, or the
	/// write throws IndexOutOfRangeException. Calling it twice for one type keeps only the second
	/// pair.
	/// </summary>
	static void SetTemplate(Spawner spawner, Spawner.Type type, Component template, Transform parent)
	{
		spawner.templates[(int)type] = template.gameObject;
		spawner.parents[(int)type] = parent;
	}

	#region Managers and world

	static GameObject BuildManagers()
	{
		// All manager components share this one inactive object, so they all wake together when
		// Build activates it.
		GameObject go = Root("Managers", false);
		go.AddComponent<NetworkManager>().ConnectAddress = "127.0.0.1";
		go.AddComponent<EventSystem>();
		go.AddComponent<VKUnity>();
		go.AddComponent<AccountManager>();
		go.AddComponent<AchievementManager>();
		go.AddComponent<PurchaseManager>();
		VideoAdsManager ads = go.AddComponent<VideoAdsManager>();
		// One chained assignment gives the Android and iOS fields the same id string.
		ads.UnityAndroidAppID = ads.UnityIOSAppID = "standin-game-id";
		go.AddComponent<Spawner>();
		MouseInputManager mouse = go.AddComponent<MouseInputManager>();
		GameBoardBase board = go.AddComponent<GameBoardBase>();

		// The camera sits at z -10, looking toward the board plane at z 0. Orthographic size 30
		// makes the view 60 world units tall, whatever the aspect.
		GameObject camGo = World("Main Camera", go.transform, 0, 0);
		camGo.tag = "MainCamera";
		camGo.transform.localPosition = new Vector3(0, 0, -10);
		battleCamera = camGo.AddComponent<Camera>();
		battleCamera.orthographic = true;
		battleCamera.orthographicSize = 30;
		camGo.AddComponent<CameraWorldRaycaster>();
		// The mouse input and the board share this one camera instance. The overlay camera, the
		// touch manager, the joystick and the coin and marker managers get it later too.
		mouse.cam = board.battleCamera = battleCamera;

		GameObject bgGo = World("Background", go.transform, 0, 0);
		// At z 100 the background lies behind the board plane. Scaled to 3000 units, it more than
		// covers the square of walls at ±500.
		bgGo.transform.localPosition = new Vector3(0, 0, 100);
		bgGo.transform.localScale = new Vector3(3000, 3000, 1);
		bgGo.AddComponent<MeshFilter>().sharedMesh = circle;
		background = bgGo.AddComponent<MeshRenderer>();
		background.sharedMaterial = Mat("Background");
		board.background = bgGo;

		// Walls sit exactly on the axes: DeformableController tells their side from the position.
		board.LeftBorder = Border("LeftBorder", go.transform, -500, 0, new Vector2(1, 100000));
		// Each wall is a trigger one unit thick and 100000 long. For example, RightBorder is
		// centred on x 500 and spans every y a cell could reach, so the four walls together frame
		// a 1000 by 1000 board around the origin.
		board.RightBorder = Border("RightBorder", go.transform, 500, 0, new Vector2(1, 100000));
		board.TopBorder = Border("TopBorder", go.transform, 0, 500, new Vector2(100000, 1));
		board.BottomBorder = Border("BottomBorder", go.transform, 0, -500, new Vector2(100000, 1));
		board.foodMaterials = new[] { Mat("Food") };
		// Enum.GetValues returns an Array, and the cast makes it a MassSkin[] for ConvertAll. This
		// gives one MassMaterial per skin value, each with a fresh material named "Mass" plus the
		// skin name.
		board.massMaterials = Array.ConvertAll((MassSkin[])Enum.GetValues(typeof(MassSkin)),
			skin => new MassMaterial { Name = skin.ToString(), skin = skin, material = Mat("Mass" + skin) });
		return go;
	}

	/// <summary>
	/// The collider is a trigger, so it reports overlaps without pushing anything.
	/// </summary>
	static GameObject Border(string name, Transform parent, float x, float y, Vector2 size)
	{
		GameObject go = World(name, parent, x, y);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.isTrigger = true;
		return go;
	}

	static GameObject BuildLoader()
	{
		// A non-UI root, inactive until Build turns it on last.
		GameObject go = Root("TutorialLoader", false);
		TutorialLoader loader = go.AddComponent<TutorialLoader>();
		// Battle and Tutorial are turned off here before their components are added. Their Awake
		// therefore waits until TutorialLoader activates one of them, even after the loader root
		// is on.
		loader.battle = World("Battle", go.transform, 0, 0);
		loader.battle.SetActive(false);
		loader.battle.AddComponent<GameBoard>();

		loader.tutorial = World("Tutorial", go.transform, 0, 0);
		loader.tutorial.SetActive(false);
		Transform t = loader.tutorial.transform;
		// The overlay camera is parented under the battle camera, so it follows it. It is set
		// inactive before its Camera component is added.
		GameObject overlay = World("OverlayCamera", battleCamera.transform, 0, 0);
		overlay.SetActive(false);
		Camera overlayCam = overlay.AddComponent<Camera>();
		overlayCam.orthographic = true;
		// The size is copied once at build time, as 30. A later change to the battle camera's size
		// does not carry over.
		overlayCam.orthographicSize = battleCamera.orthographicSize;
		// The mask holds only the TutorialOverlay layer bit. For example, if that layer were index
		// 8, the mask would be 256.
		overlayCam.cullingMask = 1 << LayerMask.NameToLayer("TutorialOverlay");
		// Depth 1 makes it draw after any camera of lower depth, so its layer appears over the
		// board.
		overlayCam.depth = 1;
		World("TutorialBoard", t, 0, 0).AddComponent<GameBoardTutorial>().cameraOverlay = overlayCam;
		// Tutorial turns its own object off when done, so the board and each step live apart from it.
		Tutorial tutorial = World("TutorialSteps", t, 0, 0).AddComponent<Tutorial>();
		tutorial.welcomeScene = World("WelcomeStep", t, 0, 0).AddComponent<TutorialWelcomeScene>();
		tutorial.joystickMoveScene = World("JoystickMoveStep", t, 0, 0).AddComponent<TutorialJoystickMoveScene>();
		tutorial.eatScene = World("EatStep", t, 0, 0).AddComponent<TutorialEatScene>();
		tutorial.massScene = World("MassStep", t, 0, 0).AddComponent<TutorialMassScene>();
		tutorial.splitVirusScene = World("SplitVirusStep", t, 0, 0).AddComponent<TutorialSplitVirusScene>();
		tutorial.splitPlayerScene = World("SplitPlayerStep", t, 0, 0).AddComponent<TutorialSplitPlayerScene>();
		tutorial.finishScene = World("FinishStep", t, 0, 0).AddComponent<TutorialSceneFinish>();
		return go;
	}

	#endregion

	#region Battle controls and overlays

	static void BuildHud(Transform canvas, Transform templates)
	{
		// The touch area is the full screen size read at build time, centred on the canvas.
		// Default anchors are centred, so every anchoredPosition in this file is an offset from
		// the parent's centre.
		GameObject touch = Node("TouchManager", canvas, 0, 0, Screen.width, Screen.height);
		touch.AddComponent<TouchManager>().BoardCamera = battleCamera;

		// The knob area is placed from the canvas bottom, as Joystick's drag math expects.
		GameObject joyGo = Node("Joystick", canvas, 0, -Screen.height / 2, Screen.width, Screen.height / 2);
		Joystick joystick = joyGo.AddComponent<Joystick>();
		joystick.cam = battleCamera;
		// Back and the larger toucher area share the centre (-450, 150) inside the joystick node.
		// Knob starts at Back's centre, because it is Back's child at (0, 0).
		joystick.Back = Img("JoystickBack", joyGo.transform, -450, 150, 200, 200);
		joystick.Knob = Img("JoystickKnob", joystick.Back.transform, 0, 0, 80, 80);
		joystick.toucher = (RectTransform)Img("JoystickArea", joyGo.transform, -450, 150, 400, 300).transform;

		// The click target is a component that does not exist until the button is made, so Btn
		// gets null and the listener is added once the component is on.
		Button splitButton = Btn("SplitButton", canvas, "@Main_Split", null, 560, -250);
		SplitButton split = splitButton.gameObject.AddComponent<SplitButton>();
		splitButton.onClick.AddListener(split.Clicked);
		Button feedButton = Btn("FeedButton", canvas, "@Main_Feed", null, 420, -300);
		FeedButton feed = feedButton.gameObject.AddComponent<FeedButton>();
		feedButton.onClick.AddListener(feed.Clicked);

		GameObject emoticons = Node("EmoticonPanel", canvas, -600, 0, 80, 400);
		EmoticonPanel panel = emoticons.AddComponent<EmoticonPanel>();
		panel.frame = Img("EmoticonFrame", emoticons.transform, 0, 0, 70, 70);
		// Each skin gets a button at y = 150 - 70 * value. Value 0 sits at 150, 1 at 80 and 2 at
		// 10. A null label means the button has no Text child.
		foreach (MassSkin skin in Enum.GetValues(typeof(MassSkin)))
		{
			Button b = Btn("Emoticon" + skin, emoticons.transform, null, null, 0, 150 - 70 * (int)skin);
			EmoticonIcon icon = b.gameObject.AddComponent<EmoticonIcon>();
			icon.skin = skin;
			icon.countText = Label("Count", b.transform, "");
			b.onClick.AddListener(icon.Click);
		}

		GameObject lbGo = Img("LeaderboardPanel", canvas, 520, 200, 240, 320).gameObject;
		LeaderboardPanel leaders = lbGo.AddComponent<LeaderboardPanel>();
		// Ten rows, places 1 to 10. Place 1 is at y 130 and place 10 at 130 - 28 * 9 = -122.
		leaders.nicks = new LeaderBoardEntry[10];
		for (int i = 0; i < leaders.nicks.Length; i++)
		{
			leaders.nicks[i] = Entry("Place" + (i + 1), lbGo.transform, i + 1, 130 - 28 * i);
		}
		// "+" does not start with "@", so it gets no TranslatorHelper and shows as written.
		leaders.friendAddButton = (RectTransform)Btn("LeaderboardAddFriendButton", lbGo.transform, "+", leaders.OnClickAddFriend).transform;
		leaders.closeButton = Btn("LeaderboardToggleButton", lbGo.transform, "@Misc_Leaderboard", leaders.ButtonClick, 0, -150);

		GameObject teams = Node("TeamsIndicator", canvas, 520, 200, 100, 100);
		teams.AddComponent<TeamsIndicator>().teams = new[]
		{
			Img("Team1", teams.transform), Img("Team2", teams.transform), Img("Team3", teams.transform)
		};
		Label("Score", canvas, "", -500, 330).gameObject.AddComponent<ScoreManager>();
		Label("Coins", canvas, "0", 0, 330).gameObject.AddComponent<CoinsText>();

		CoinsManager coins = Node("CoinsFly", canvas).AddComponent<CoinsManager>();
		coins.BattleCamera = battleCamera;
		// The coin image is built under Templates and turned off at once, so it stays asleep and
		// unseen while Templates is active.
		coins.coinPrefab = Img("Coin", templates, 0, 0, 20, 20).gameObject;
		coins.coinPrefab.SetActive(false);
		MarkerManager markers = Node("Markers", canvas).AddComponent<MarkerManager>();
		markers.BattleCamera = battleCamera;
		// Like the coin, the marker image lives in Templates and is switched off right after it is
		// made.
		markers.friendMarkerPrefab = Img("FriendMarker", templates, 0, 0, 30, 30);
		markers.friendMarkerPrefab.gameObject.SetActive(false);

		Label("InfoMessage", canvas, "", 0, 200).gameObject.AddComponent<InfoMessage>();
		// The lowercase type name fps is used as it stands.
		Label("Fps", canvas, "", -500, 300).gameObject.AddComponent<fps>();
	}

	#endregion

	#region Start panel and chat

	static GameStartPanel BuildStartPanel(Transform canvas)
	{
		GameObject go = Panel("GameStartPanel", canvas);
		Transform t = go.transform;
		GameStartPanel start = go.AddComponent<GameStartPanel>();
		// "Connecting..." has no "@", so it is shown as written with no translation.
		start.Title = Label("Title", t, "Connecting...", 0, 280);
		start.NickInput = Field("NickInput", t, 0, 220);
		start.NickInput.onEndEdit.AddListener(text => start.OnNickChange());
		// keyed is false, so the "@Main_Play" label is translated once with a null key. The text
		// stays free for the start panel to rewrite through playButtonText.
		Button play = Btn("PlayButton", t, "@Main_Play", start.OnPlayClick, 0, 160, false);
		// GetComponentInChildren with true also searches inactive children, so the label is found
		// even though the panel is not awake yet.
		start.playButtonText = play.GetComponentInChildren<Text>(true);
		Button spectate = Btn("SpectateButton", t, "@Main_Spectate", start.OnSpectrateClick, 0, 110);
		Button friends = Btn("FriendsButton", t, "@Main_Friends", start.FriendsClick, -200, 60);
		Button clan = Btn("ClanButton", t, "@Main_Clan", start.ClanClick, 0, 60);
		clan.gameObject.AddComponent<ClanButton>();
		// ShopPopup.instance and SettingsPopup.instance are read when the click happens. The
		// popups are built later in BuildWindows, but they exist by the time anyone can click.
		Btn("ShopButton", t, "@Main_Shop", () => ShopPopup.instance.ShowWindow(), 200, 60);
		Btn("SettingsButton", t, "@Main_Settings", () => SettingsPopup.instance.Show(), -200, 10);
		Btn("RatingsButton", t, "@Main_Ratings", start.OnRatingsClick, 200, 10);
		// Only these four buttons are listed. Shop, Settings and Ratings are left out.
		start.ControlButtons = new[] { play, spectate, friends, clan };

		GameObject list = Node("ServersList", t, 0, -150, 500, 300);
		// Stored statically, because Build later parents server line clones under
		// servers.PageRoot.
		servers = list.AddComponent<ServersListPanel>();
		servers.TabsRoot = Node("ServerTabs", list.transform, 0, 130, 500, 40);
		ServerTab ffa = TabOf<ServerTab>("FFATab", servers.TabsRoot.transform, -100);
		ffa.roomType = RoomType.FFA;
		servers.DefaultTab = ffa;
		// The FFA tab sits at x -100 and is the default; the Team tab sits at x 100.
		TabOf<ServerTab>("TeamTab", servers.TabsRoot.transform, 100).roomType = RoomType.Team;
		servers.PageRoot = Node("ServerLines", list.transform, 0, -20, 500, 240);
		servers.SelectFrame = Img("ServerSelectFrame", list.transform, 0, 0, 500, 30);
		// The frame starts hidden and is built after the page root, so when shown it draws above
		// the lines.
		servers.SelectFrame.gameObject.SetActive(false);
		return start;
	}

	static void BuildChat(Transform canvas)
	{
		// The chat node fills the screen, so its children share screen-sized coordinates around
		// the centre.
		GameObject go = Node("ChatWindow", canvas, 0, 0, Screen.width, Screen.height);
		chat = go.AddComponent<ChatWindow>();
		Btn("ChatOpenButton", go.transform, "@Main_Chat", chat.Open, -560, -320);
		// Back is a full-screen image made after the open button, so it draws above the button and
		// catches a click anywhere outside ChatMain. The Button added to it closes the chat.
		// ChatMain comes next, so it sits above Back.
		chat.Back = Img("ChatBack", go.transform, 0, 0, Screen.width, Screen.height);
		chat.Back.gameObject.AddComponent<Button>().onClick.AddListener(chat.Close);
		chat.social = Node("ChatSocial", go.transform, -400, -300, 400, 60);

		Image main = Img("ChatMain", go.transform, -400, 0, 480, Screen.height);
		chat.ChatMain = main.rectTransform;
		Transform m = main.transform;
		Btn("ChatCloseButton", m, "@Misc_Close", chat.Close, 180, 330);
		GameObject rooms = Node("ChatRooms", m, 0, 280, 480, 40);
		foreach (ClusterType room in new[] { ClusterType.en, ClusterType.ru, ClusterType.eu })
		{
			string name = room.ToString();
			// For example, en gives the name "RoomEn" and the label "EN". The x position is 120 *
			// value - 240, so value 1 sits at -120. The name must have at least two characters, or
			// name[1] throws.
			Button b = Btn("Room" + char.ToUpper(name[0]) + name[1], rooms.transform, name.ToUpper(), null, 120 * (int)room - 240, 0);
			ChatRoomSelector selector = b.gameObject.AddComponent<ChatRoomSelector>();
			selector.room = room;
			b.onClick.AddListener(selector.Clicked);
		}
		// The marker is made after the room buttons, at the row's centre, so it draws over them.
		chat.RoomsSelector = Img("RoomMarker", rooms.transform, 0, 0, 110, 40).gameObject;
		chat.Connecting = Label("Connecting", m, "@Chat_Connecting", 0, 240).gameObject;
		// Connecting and Disconnected share one position; they are stored as GameObjects so each
		// can be shown or hidden.
		chat.Disconnected = Label("Disconnected", m, "@Chat_Disconnected", 0, 240).gameObject;
		// This node is the parent Build gives Spawner for chat lines.
		chat.chatRoot = Node("ChatMessages", m, 0, 0, 480, 440).transform;
		chat.input = Field("ChatInput", m, -60, -320);
		Btn("ChatSendButton", m, "@Chat_Send", chat.SendChatMessage, 180, -320);

		// The nick popup is the last child of ChatMain, so it draws over the messages and the
		// input.
		GameObject popup = Img("ChatPopup", m, 0, 0, 300, 200).gameObject;
		chat.popup = popup;
		chat.popupNickText = Label("PopupNick", popup.transform, "", 0, 70);
		Btn("ChatReportButton", popup.transform, "@Chat_Report", chat.Report, 0, 20);
		Btn("ChatAddFriendButton", popup.transform, "@Friends_Add", chat.AddFriend, 0, -30);
		chat.inviteToClanButton = Btn("ChatInviteButton", popup.transform, "@Chat_InviteToClan", chat.InviteToClan, 0, -80);
	}

	#endregion

	#region Windows and popups

	/// <summary>Builds the windows and popups; returns those the start panel hides on disconnect.</summary>
	static BasicWindow[] BuildWindows(Transform canvas)
	{
		// The friend request panel is a plain image with its component, not a Window<T>. It is 500
		// by 120 and sits near the top.
		GameObject request = Img("FriendRequestPanel", canvas, 0, 300, 500, 120).gameObject;
		FriendRequestPanel requestPanel = request.AddComponent<FriendRequestPanel>();
		requestPanel.text = Label("RequestTitle", request.transform, "", 0, 40);
		requestPanel.entry = Entry("Requester", request.transform, 0, 0);
		Btn("AcceptButton", request.transform, "@Misc_Accept", requestPanel.Accept, -150, -40);
		Btn("DeclineButton", request.transform, "@Misc_Decline", requestPanel.Decline, 0, -40);
		Btn("RequestCloseButton", request.transform, "@Misc_Close", requestPanel.Close, 150, -40);

		MenuPopup menu = Window<MenuPopup>("MenuPopup", canvas);
		Btn("GoToMenuButton", menu.transform, "@Menu_GoToMenu", menu.GoToMenu, 0, 30);
		// Close is a static member of MenuPopup, used as a method group without an instance.
		Btn("ContinueButton", menu.transform, "@Menu_Continue", MenuPopup.Close, 0, -30);

		// The shop, settings, friends and clan panels come after the menu and before the smaller
		// popups. The request, update, loading, account and quit popups added later draw above
		// them.
		BuildShop(canvas);
		BuildSettings(canvas);
		BuildFriends(canvas);
		BuildClan(canvas);

		RequestFriendPopup addFriend = Window<RequestFriendPopup>("RequestFriendPopup", canvas);
		Label("RequestFriendTitle", addFriend.transform, "@Friends_Add", 0, 100);
		addFriend.entry = Entry("Candidate", addFriend.transform, 0, 50);
		addFriend.tagInput = Field("FriendTagInput", addFriend.transform, 0, 0);
		Btn("SendFriendRequestButton", addFriend.transform, "@Friends_SendRequest", addFriend.Send, -100, -60);
		Btn("RequestFriendCloseButton", addFriend.transform, "@Misc_Close", addFriend.DoClose, 100, -60);

		UpdatePopup update = Window<UpdatePopup>("UpdatePopup", canvas);
		Label("UpdateText", update.transform, "@Misc_UpdateRequired", 0, 50);
		Btn("UpdateButton", update.transform, "@Misc_Update", update.UpdateApp, -100, -30);
		Btn("UpdateCloseButton", update.transform, "@Misc_Close", update.DoClose, 100, -30);

		LoadingPopup loading = Window<LoadingPopup>("LoadingPopup", canvas);
		loading.toRotate = Img("Spinner", loading.transform, 0, 0, 60, 60);
		Label("LoadingText", loading.transform, "@Misc_Loading", 0, -60);

		AccountMergePopup merge = Window<AccountMergePopup>("AccountMergePopup", canvas);
		Label("MergeTitle", merge.transform, "@Accounts_MergeTitle", 0, 100);
		// An empty label still creates a Text child, unlike null. This lets acceptLocalText and
		// acceptRemoteText be found at once. These buttons get no listener here.
		merge.acceptLocalButton = Btn("AcceptLocalButton", merge.transform, "", null, 0, 40);
		merge.acceptLocalText = merge.acceptLocalButton.GetComponentInChildren<Text>(true);
		merge.acceptRemoteButton = Btn("AcceptRemoteButton", merge.transform, "", null, 0, -10);
		merge.acceptRemoteText = merge.acceptRemoteButton.GetComponentInChildren<Text>(true);
		merge.cancelButton = Btn("MergeCancelButton", merge.transform, "@Misc_Cancel", null, 0, -60);
		merge.closeButton = Btn("MergeCloseButton", merge.transform, "@Misc_Close", null, 200, 100);

		AccountSwapPopup swap = Window<AccountSwapPopup>("AccountSwapPopup", canvas);
		swap.message = Label("SwapMessage", swap.transform, "", 0, 60);
		swap.okButton = Btn("SwapOkButton", swap.transform, "@Misc_OK", null, -100, -20);
		swap.cancelButton = Btn("SwapCancelButton", swap.transform, "@Misc_Cancel", null, 100, -20);
		swap.closeButton = Btn("SwapCloseButton", swap.transform, "@Misc_Close", null, 200, 100);

		AccountRemoveLastPopup removeLast = Window<AccountRemoveLastPopup>("AccountRemoveLastPopup", canvas);
		Label("RemoveLastText", removeLast.transform, "@Accounts_RemoveLast", 0, 40);
		removeLast.okButton = Btn("RemoveLastOkButton", removeLast.transform, "@Misc_OK", null, 0, -20);
		removeLast.closeButton = Btn("RemoveLastCloseButton", removeLast.transform, "@Misc_Close", null, 200, 100);

		QuitPopup quit = Window<QuitPopup>("QuitPopup", canvas);
		Label("QuitText", quit.transform, "@Misc_QuitQuestion", 0, 40);
		Btn("QuitButton", quit.transform, "@Misc_Quit", quit.Quit, -100, -20);
		Btn("QuitCancelButton", quit.transform, "@Misc_Cancel", quit.DoClose, 100, -20);
		// friends and clan are the statics that BuildFriends and BuildClan set above.
		return new BasicWindow[] { menu, friends, clan };
	}

	static void BuildShop(Transform canvas)
	{
		GameObject go = Panel("ShopPopup", canvas);
		Transform t = go.transform;
		// SkinsManager comes before ShopPopup on this object: ShopPopup hides the window in its Awake,
		// and skins are needed (for Play and every cell) before the shop is ever opened.
		SkinsManager skins = go.AddComponent<SkinsManager>();
		ShopPopup shop = go.AddComponent<ShopPopup>();
		Label("ShopTitle", t, "@Main_Shop", 0, 320);
		// A lambda rather than a method group, so the call goes through whatever HideWindow
		// overload or default parameters ShopPopup has.
		Btn("ShopCloseButton", t, "@Misc_Close", () => shop.HideWindow(), 500, 320);

		GameObject tabs = Node("ShopTabs", t, 0, 270, 800, 40);
		ShopTabManager manager = tabs.AddComponent<ShopTabManager>();
		// The tabs node is both the manager's host and its TabsRoot, so tab lookups start from the
		// manager's own object.
		manager.TabsRoot = tabs;
		foreach (ShopTab.ShopTabType type in Enum.GetValues(typeof(ShopTab.ShopTabType)))
		{
			// Tabs sit at x = 200 * value - 300, so value 0 is at -300 and value 3 at 300. The
			// Skins tab becomes the default.
			ShopTab tab = TabOf<ShopTab>(type + "Tab", tabs.transform, 200 * (int)type - 300);
			tab.Type = type;
			if (type == ShopTab.ShopTabType.Skins)
			{
				manager.DefaultTab = tab;
			}
		}
		// The four pages share one rect, so they overlap. Which one shows is up to the tab
		// manager.
		manager.SkinsPage = Node("SkinsPage", t, 0, -40, 1000, 560);
		manager.SmilesPage = Node("SmilesPage", t, 0, -40, 1000, 560);
		manager.BoostsPage = Node("BoostsPage", t, 0, -40, 1000, 560);
		manager.CoinsPage = Node("CoinsPage", t, 0, -40, 1000, 560);

		Transform page = manager.SkinsPage.transform;
		skins.selectFrame = Img("SkinSelectFrame", page, 0, 0, 110, 110);
		skins.backSelectFrame = Img("BackSelectFrame", page, 0, 0, 110, 50);
		// This uses the background renderer made in BuildManagers, so BuildShop must run after it.
		skins.backRenderer = background;
		foreach (Skin skin in Enum.GetValues(typeof(Skin)))
		{
			// Tiles sit at x = 120 * value - 400, so value 0 is at -400 and value 5 at 200. Each
			// tile gets its own material named "Skin" plus the skin name.
			GameObject tile = Img("Skin" + skin, page, 120 * (int)skin - 400, 150, 100, 100).gameObject;
			SkinSettings settings = tile.AddComponent<SkinSettings>();
			settings.skin = skin;
			settings.materials = new[] { Mat("Skin" + skin) };
			settings.NameText = Label("Name", tile.transform, "", 0, -60);
			settings.SelectableImage = Img("Selectable", tile.transform);
			settings.LockImage = Img("Lock", tile.transform);
		}
		foreach (Back back in Enum.GetValues(typeof(Back)))
		{
			// These labels are keyed, so "@Back_" plus the enum name is retranslated on every
			// enable. Buttons sit at x = 180 * value - 270.
			Button b = Btn("Back" + back, page, "@Back_" + back, null, 180 * (int)back - 270, -50);
			BackSettings settings = b.gameObject.AddComponent<BackSettings>();
			settings.backType = back;
			settings.material = Mat("Back" + back);
			b.onClick.AddListener(settings.Click);
		}
		// The empty label gets no TranslatorHelper, so SkinsManager supplies the text through
		// BuyButtonText.
		Button buyAll = Btn("BuyAllSkinsButton", page, "", skins.UnlockAllSkins, 0, -200);
		skins.BuyButton = buyAll.gameObject;
		skins.BuyButtonText = buyAll.GetComponentInChildren<Text>(true);

		page = manager.SmilesPage.transform;
		foreach (MassSkin smile in Enum.GetValues(typeof(MassSkin)))
		{
			// The Default smile has no shop row; every other value gets one at y = 200 - 100 *
			// value, priced 20.
			if (smile == MassSkin.Default)
			{
				continue;
			}
			SkinShopItem item = Item<SkinShopItem>(smile + "Smile", page, "Buy" + smile + "Button", 20, 200 - 100 * (int)smile);
			item.skin = smile;
			// item.count is read once here, so the text shows the count the item holds when it is
			// built.
			item.countText = Label("Count", item.transform, "x" + item.count, -200, 0);
			item.currentCountText = Label("Owned", item.transform, "0", -100, 0);
			item.buyButton.onClick.AddListener(item.Click);
		}

		page = manager.BoostsPage.transform;
		foreach (BoostType boost in Enum.GetValues(typeof(BoostType)))
		{
			foreach (bool week in new[] { false, true })
			{
				string name = boost + "Boost" + (week ? "Week" : "");
				// Rows are numbered 2 * boost + (week ? 1 : 0), so a boost's weekly row sits right
				// below its regular one. For example, boost value 1 weekly is row 3, at y 200 -
				// 240 = -40. Weekly rows have price 0, so their button shows "@Shop_Buy" instead
				// of a number.
				BoostShopItem item = Item<BoostShopItem>(name, page, "Buy" + name + "Button", week ? 0 : 100, 200 - 80 * (2 * (int)boost + (week ? 1 : 0)));
				item.boostType = boost;
				item.premium = week;
				item.description = Label("Description", item.transform, "", -200, 0);
				item.infoButton = Node("Info", item.transform, 150, 0);
				item.timeText = Label("Time", item.infoButton.transform, "");
				// The cast gives both branches of the conditional one delegate type, so either
				// method group can be passed to AddListener.
				item.buyButton.onClick.AddListener(week ? (UnityAction)item.ClickWeek : item.Click);
			}
		}

		page = manager.CoinsPage.transform;
		foreach (CoinsShopType pack in new[] { CoinsShopType.SMALL_PACK, CoinsShopType.MEDIUM_PACK })
		{
			string name = pack == CoinsShopType.SMALL_PACK ? "SmallCoins" : "MediumCoins";
			// Pack rows sit at y = 150 - 100 * value. Price 0 means the button shows the
			// "@Shop_Buy" label.
			CoinsShopItem item = Item<CoinsShopItem>(name, page, "Buy" + name + "Button", 0, 150 - 100 * (int)pack);
			item.type = pack;
			item.premium = true;
			item.coins = pack == CoinsShopType.SMALL_PACK ? 500 : 1500;
			item.coinsCountText = Label("Count", item.transform, "x" + item.coins, -200, 0);
			item.buyButton.onClick.AddListener(item.Click);
		}
		// Price 0 with label "@Shop_Watch", so the video button shows that key, translated once,
		// instead of a price.
		VideoShopItem video = Item<VideoShopItem>("VideoCoins", page, "WatchVideoButton", 0, -150, "@Shop_Watch");
		video.coinsReward = 10;
		video.coinsRewardText = Label("Reward", video.transform, "x" + video.coinsReward, -200, 0);
		video.leftText = Label("VideosLeft", video.transform, "", -100, 0);
		video.buyButton.onClick.AddListener(video.Click);
	}

	static void BuildSettings(Transform canvas)
	{
		GameObject go = Panel("SettingsPopup", canvas);
		Transform t = go.transform;
		SettingsPopup settings = go.AddComponent<SettingsPopup>();
		Label("SettingsTitle", t, "@Main_Settings", 0, 320);
		// The pages come before the tab manager, so everything in them (the account rows hook
		// GameAccountInfo) wakes before it hides the About and Account pages.
		GameObject mainPage = Node("MainPage", t, 0, -40, 1000, 560);
		Transform p = mainPage.transform;
		Toggle<EffectsToggle>("EffectsToggle", p, "@Settings_Effects", 200);
		Toggle<ControlsSwapToggle>("ControlsSwapToggle", p, "@Settings_SwapControls", 150);
		Toggle<ControlsV2Toggle>("ControlsV2Toggle", p, "@Settings_ControlsV2", 100);
		Toggle<FloatingJoystickToggle>("FloatingJoystickToggle", p, "@Settings_FloatingJoystick", 50);
		Toggle<HandBrakeToggle>("HandBrakeToggle", p, "@Settings_HandBrake", 0);
		Toggle<PingFpsToggle>("PingFpsToggle", p, "@Settings_PingFps", -50);
		// The selector frame starts at x -100, the English button's spot.
		settings.langSelector = Img("LangSelector", p, -100, -150, 170, 50);
		string[] languages = { "English", "Русский" };
		// The id doubles as the language id given to each button and as the position input. Id 0
		// sits at x -100 and id 1 at x 100. Only these two ids have button names.
		for (int id = 0; id < languages.Length; id++)
		{
			Button b = Btn(id == 0 ? "EnglishButton" : "RussianButton", p, languages[id], null, 200 * id - 100, -150);
			LanguageButton language = b.gameObject.AddComponent<LanguageButton>();
			language.langId = id;
			b.onClick.AddListener(language.Click);
		}

		GameObject aboutPage = Node("AboutPage", t, 0, -40, 1000, 560);
		p = aboutPage.transform;
		settings.Help1 = Label("Help1", p, "@Settings_Help1", 0, 200).gameObject;
		// Help1 and Help2 share one position; they are stored as GameObjects so each can be shown
		// or hidden.
		settings.Help2 = Label("Help2", p, "@Settings_Help2", 0, 200).gameObject;
		settings.deviceId = Label("PlayerId", p, "", 0, 100);
		settings.accountLevel = Label("PlayerLevel", p, "", 0, 60);
		settings.appVersion = Label("AppVersion", p, "", 0, 20);
		// Stored as GameObjects so the settings code can show or hide whole buttons. The other two
		// network buttons are not stored.
		settings.googleButton = Btn("GoogleButton", p, "@Settings_Google", settings.GoogleClick, -300, -100).gameObject;
		settings.amazonButton = Btn("AmazonButton", p, "@Settings_Amazon", settings.AmazonClick, -100, -100).gameObject;
		Btn("VKButton", p, "@Settings_VK", settings.VKClick, 100, -100);
		Btn("FBButton", p, "@Settings_FB", settings.FBClick, 300, -100);
		settings.restoreButton = Btn("RestoreButton", p, "@Settings_Restore", settings.RestorePurchases, 0, -160).gameObject;

		GameObject accountPage = Node("AccountPage", t, 0, -40, 1000, 560);
		SettingsAccountUI accounts = accountPage.AddComponent<SettingsAccountUI>();
		accounts.panelAccounts = Node("Accounts", accountPage.transform, 0, 0, 1000, 560).transform;
		accounts.panelProccess = Node("Progress", accountPage.transform, 0, 0, 1000, 560).transform;
		accounts.progressText = Label("ProgressText", accounts.panelProccess, "");
		// The progress panel covers the same rect as the account rows and starts hidden.
		accounts.panelProccess.gameObject.SetActive(false);
		AccountRow<SettingsFacebookAccountUI>("Facebook", accounts.panelAccounts, 200);
		AccountRow<SettingsTwitterAccountUI>("Twitter", accounts.panelAccounts, 110);
		AccountRow<SettingsVKAccountUI>("VK", accounts.panelAccounts, 20);
		AccountRow<SettingsGooglePlayAccountUI>("GooglePlay", accounts.panelAccounts, -70);
		AccountRow<SettingsAppleGameCenterAccountUI>("GameCenter", accounts.panelAccounts, -160);

		GameObject tabs = Node("SettingsTabs", t, 0, 270, 800, 40);
		SettingsTabManager manager = tabs.AddComponent<SettingsTabManager>();
		manager.TabsRoot = tabs;
		foreach (SettingsTab.SettingsTabType type in Enum.GetValues(typeof(SettingsTab.SettingsTabType)))
		{
			// Tabs sit at x = 200 * value - 200, so three values give -200, 0 and 200. Main
			// becomes the default.
			SettingsTab tab = TabOf<SettingsTab>("Settings" + type + "Tab", tabs.transform, 200 * (int)type - 200);
			tab.Type = type;
			if (type == SettingsTab.SettingsTabType.Main)
			{
				manager.DefaultTab = tab;
			}
		}
		manager.MainPage = mainPage;
		manager.AboutPage = aboutPage;
		manager.AccountPage = accountPage;
		// The close button is added last, so it draws above the pages and tabs.
		Btn("SettingsCloseButton", t, "@Misc_Close", settings.Close, 500, 320);
	}

	static void BuildFriends(Transform canvas)
	{
		GameObject go = Panel("FriendsWindow", canvas);
		// Stored statically, because Build reads friends.manager for the friend row template and
		// its parent, and BuildWindows returns this window.
		friends = go.AddComponent<FriendsWindow>();
		FriendsTabManager manager = friends.manager = go.AddComponent<FriendsTabManager>();
		Label("FriendsTitle", go.transform, "@Main_Friends", 0, 320);
		// The lambda reads the static friends when clicked; by then it has been set.
		Btn("FriendsCloseButton", go.transform, "@Misc_Close", () => friends.HideWindow(), 500, 320);
		manager.TabsRoot = Node("FriendsTabs", go.transform, 0, 270, 400, 40);
		// Only the second tab has its Type set here; the default tab keeps whatever Type its class
		// starts with.
		manager.DefaultTab = TabOf<FriendTab>("AllFriendsTab", manager.TabsRoot.transform, -100);
		TabOf<FriendTab>("OnlineFriendsTab", manager.TabsRoot.transform, 100).Type = FriendTab.TabType.Online;
		// This is the parent Build gives Spawner for friend rows.
		manager.contents = Node("FriendsList", go.transform, 0, -40, 1000, 560);
	}

	static void BuildClan(Transform canvas)
	{
		GameObject go = Panel("ClanWindow", canvas);
		Transform t = go.transform;
		clan = go.AddComponent<ClanWindow>();
		ClanTabManager manager = clan.manager = go.AddComponent<ClanTabManager>();
		Label("ClanTitle", t, "@Main_Clan", 0, 320);
		Btn("ClanCloseButton", t, "@Misc_Close", () => clan.HideWindow(), 500, 320);
		manager.TabsRoot = Node("ClanTabs", t, 0, 270, 400, 40);
		manager.DefaultTab = TabOf<ClanTab>("MyClanTab", manager.TabsRoot.transform, -100);
		TabOf<ClanTab>("ClanRatingsTab", manager.TabsRoot.transform, 100).Type = ClanTab.TabType.Ratings;

		manager.ClanPage = Node("ClanPage", t, 0, -40, 1000, 560);
		// The page object is also stored in the static clanPage, so Build can give it the member
		// row template and read its Contents.
		ClanPageUI page = clanPage = manager.ClanPage.AddComponent<ClanPageUI>();
		Transform c = manager.ClanPage.transform;
		page.MyClanPage = Node("MyClanPage", c, 0, 0, 1000, 560);
		Transform my = page.MyClanPage.transform;
		page.clanShortName = Label("ClanTag", my, "", -300, 250);
		page.clanLongName = Label("ClanName", my, "", 0, 250);
		page.description = Label("ClanDescription", my, "", 0, 200);
		// The description label becomes clickable by adding a Button to the Text object; the Text
		// serves as the button's graphic target area.
		page.description.gameObject.AddComponent<Button>().onClick.AddListener(page.OnDescClick);
		page.descriptionInput = Field("ClanDescriptionInput", my, 0, 200);
		// The input starts hidden at the label's position. FinishEdit runs on end of edit and
		// ignores the text argument.
		page.descriptionInput.onEndEdit.AddListener(text => page.FinishEdit());
		page.descriptionInput.gameObject.SetActive(false);
		page.place = Label("ClanPlace", my, "", -300, 150);
		page.rating = Label("ClanRating", my, "", 0, 150);
		page.members = Label("ClanMembers", my, "", 300, 150);
		page.Contents = Node("ClanMemberList", my, 0, -20, 1000, 300);
		page.DissolveButton = Btn("DissolveClanButton", my, "@Clan_Dissolve", page.DisbandPress, -150, -220).gameObject;
		page.LeaveButton = Btn("LeaveClanButton", my, "@Clan_Leave", page.LeavePress, 150, -220).gameObject;
		page.DissolveInfo = Node("DissolveInfo", my, 0, -260, 600, 40);
		page.DissolveText = Label("DissolveText", page.DissolveInfo.transform, "", -100, 0);
		page.DissolveCancel = Btn("CancelDissolveButton", page.DissolveInfo.transform, "@Misc_Cancel", page.CancelDissolve, 200, 0).gameObject;

		page.CreateClanPage = Node("CreateClanPage", c, 0, 0, 1000, 560);
		Label("NoClanText", page.CreateClanPage.transform, "@Clan_NoClan", 0, 50);
		Btn("ShowCreateFormButton", page.CreateClanPage.transform, "@Clan_Create", page.ShowCreateForm, 0, -20);
		page.CreateFormPage = Node("CreateFormPage", c, 0, 0, 1000, 560);
		Transform form = page.CreateFormPage.transform;
		page.InputName = Field("ClanNameInput", form, 0, 150, "@Clan_Name");
		page.InputTag = Field("ClanTagInput", form, 0, 90, "@Clan_Tag");
		page.InputDesc = Field("ClanDescInput", form, 0, 30, "@Clan_Description");
		Btn("CreateClanButton", form, "@Clan_Create", page.CreateClan, 0, -50);

		manager.RatingsPage = Node("RatingsPage", t, 0, -40, 1000, 560);
		Label("RatingsText", manager.RatingsPage.transform, "@Clan_TabRatings");
		manager.LoadingPage = Node("LoadingPage", t, 0, -40, 1000, 560);
		Label("ClanLoadingText", manager.LoadingPage.transform, "@Misc_Loading");
		// The ratings and loading pages share the clan page's rect, so both start hidden and only
		// ClanPage shows at first.
		manager.RatingsPage.SetActive(false);
		manager.LoadingPage.SetActive(false);

		// Both confirm popups are plain images under the clan window's panel, not Window<T>. Each
		// is 400 by 200 at the centre.
		GameObject dissolve = Img("ClanDissolvePopup", t, 0, 0, 400, 200).gameObject;
		ClanDissolvePopup dissolvePopup = dissolve.AddComponent<ClanDissolvePopup>();
		Label("DissolveQuestion", dissolve.transform, "@Clan_DissolveQuestion", 0, 40);
		Btn("DissolveOkButton", dissolve.transform, "@Misc_OK", dissolvePopup.Dissolve, -100, -30);
		Btn("DissolveCancelButton", dissolve.transform, "@Misc_Cancel", dissolvePopup.DoClose, 100, -30);
		GameObject leave = Img("ClanLeavePopup", t, 0, 0, 400, 200).gameObject;
		ClanLeavePopup leavePopup = leave.AddComponent<ClanLeavePopup>();
		Label("LeaveQuestion", leave.transform, "@Clan_LeaveQuestion", 0, 40);
		Btn("LeaveOkButton", leave.transform, "@Misc_OK", leavePopup.Leave, -100, -30);
		Btn("LeaveCancelButton", leave.transform, "@Misc_Cancel", leavePopup.DoClose, 100, -30);
	}

	static void BuildTutorialUi(Transform canvas)
	{
		GameObject go = Panel("TutorialFadePanel", canvas);
		TutorialFadePanel fade = go.AddComponent<TutorialFadePanel>();
		Transform t = go.transform;
		// Each panel is a 600 by 300 node at the canvas centre, with its text at y 60. Its button,
		// if any, is at y -60, so the panels overlap exactly.
		fade.welcomePanel = TutorialPanel("WelcomePanel", t, "@Tutorial_Welcome");
		Btn("NextButton", fade.welcomePanel, "@Tutorial_Next", fade.OnWelcomeNextButton, 0, -60);
		fade.joystickPanel = TutorialPanel("JoystickPanel", t, "@Tutorial_Joystick");
		fade.eatPanel = TutorialPanel("EatPanel", t, "@Tutorial_Eat");
		Btn("EatStartButton", fade.eatPanel, "@Tutorial_Start", fade.OnEatStartButton, 0, -60);
		fade.massPanel = TutorialPanel("MassPanel", t, "@Tutorial_Mass");
		Btn("MassOkButton", fade.massPanel, "@Misc_OK", fade.OnMassPanelOKButton, 0, -60);
		fade.virusSplitPanel = TutorialPanel("VirusSplitPanel", t, "@Tutorial_VirusSplit");
		Btn("VirusOkButton", fade.virusSplitPanel, "@Misc_OK", fade.OnSplitVirusPanelOKButton, 0, -60);
		fade.virusSplitWindowSwitch = TutorialPanel("VirusSwitchPanel", t, "@Tutorial_VirusSwitch");
		fade.virusSplitWindowEat = TutorialPanel("VirusEatPanel", t, "@Tutorial_VirusEat");
		fade.playerSplitPanel = TutorialPanel("PlayerSplitPanel", t, "@Tutorial_PlayerSplit");
		Btn("SplitOkButton", fade.playerSplitPanel, "@Misc_OK", fade.OnSplitPlayerPanelOKButton, 0, -60);
		fade.playerSplitWindowSwitch = TutorialPanel("PlayerSwitchPanel", t, "@Tutorial_PlayerSwitch");
		fade.finishPanel = TutorialPanel("FinishPanel", t, "@Tutorial_Finish");
		// The play button gets no listener here, only a reference on the fade panel.
		fade.playButton = Btn("TutorialPlayButton", fade.finishPanel, "@Main_Play", null, 0, -60);
		fade.tutorialSkipButton = Btn("SkipButton", t, "@Tutorial_Skip", fade.OnTutorialSkipButton, 500, 300);

		Image finger = Img("TutorialFinger", canvas, 0, 0, 60, 90);
		// A nested Canvas with overrideSorting lets the finger set its own sort order, so it can
		// draw above the rest of the canvas.
		finger.gameObject.AddComponent<Canvas>().overrideSorting = true;
		finger.gameObject.AddComponent<TutorialFinger>();
		Img("ClickWarning", canvas, 0, 0, 60, 60).gameObject.AddComponent<TutorialClickWarning>();
	}

	static Transform TutorialPanel(string name, Transform parent, string key)
	{
		// The returned transform is used as the parent for that panel's button.
		GameObject go = Node(name, parent, 0, 0, 600, 300);
		Label("Text", go.transform, key, 0, 60);
		return go.transform;
	}

	#endregion

	#region Templates that Spawner clones

	static PlayerController PlayerTemplate(Transform parent)
	{
		// The player cell gets the circle body and the extra border trigger. Its four texts all
		// sit at the cell's centre.
		PlayerController cell = CellTemplate<PlayerController>("Cell", parent, true);
		cell.NickText = WorldText("Nick", cell.transform);
		cell.NickTextShadow = WorldText("NickShadow", cell.transform);
		cell.MassText = WorldText("Mass", cell.transform);
		cell.MassTextShadow = WorldText("MassShadow", cell.transform);
		return cell;
	}

	static T CellTemplate<T>(string name, Transform parent, bool border) where T : CellController
	{
		GameObject go = World(name, parent, 0, 0);
		// Switched off before the components are added, so none of them wakes on the template.
		go.SetActive(false);
		// A kinematic Rigidbody2D lets the trigger colliders report contacts while code, not
		// physics, moves the cell. The border collider on the child is part of the same body.
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		T cell = go.AddComponent<T>();
		cell._collider = go.AddComponent<CircleCollider2D>();
		cell._collider.isTrigger = true;
		GameObject sprite = World("Sprite", go.transform, 0, 0);
		sprite.AddComponent<MeshFilter>().sharedMesh = circle;
		cell.CellSprite = sprite.AddComponent<MeshRenderer>();
		// The material is named after the template, "Cell", "Virus" or "Mass", a fresh one per
		// template.
		cell.CellSprite.sharedMaterial = Mat(name);
		sprite.AddComponent<Visiblity>().cell = cell;
		if (border)
		{
			// Only Cell and Virus get this second trigger circle, on a child named Border; Mass
			// does not.
			World("Border", go.transform, 0, 0).AddComponent<CircleCollider2D>().isTrigger = true;
		}
		return cell;
	}

	static TextMesh WorldText(string name, Transform parent)
	{
		TextMesh text = World(name, parent, 0, 0).AddComponent<TextMesh>();
		text.anchor = TextAnchor.MiddleCenter;
		return text;
	}

	static Food FoodTemplate(Transform parent)
	{
		GameObject go = World("Food", parent, 0, 0);
		go.SetActive(false);
		go.tag = "Food";
		go.AddComponent<SpriteRenderer>();
		Food food = go.AddComponent<Food>();
		// A single 1x1 texture sprite with a centred pivot.
		food.foodSprites = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) };
		CircleCollider2D coll = go.AddComponent<CircleCollider2D>();
		coll.isTrigger = true;
		food.coll = coll;
		return food;
	}

	static ChatEntry ChatTemplate(Transform parent)
	{
		GameObject go = Row("ChatLine", parent);
		ChatEntry entry = go.AddComponent<ChatEntry>();
		entry.levelBack = Img("LevelBack", go.transform, -200, 0, 30, 30);
		entry.levelText = Label("Level", entry.levelBack.transform, "");
		entry.nick = Label("Nick", go.transform, "", -100, 0);
		entry.text = Label("Message", go.transform, "", 60, 0);
		entry.ago = Label("Ago", go.transform, "", 200, 0);
		// The nick button overlaps the nick text at x -100. Its click reaches NickClicked on the
		// clone's own entry through PersistentCall.
		entry.button = RowButton("NickButton", go.transform, entry, "NickClicked", -100, 0);
		return entry;
	}

	static FriendWindowEntry FriendTemplate(Transform parent)
	{
		GameObject go = Row("FriendLine", parent);
		FriendWindowEntry entry = go.AddComponent<FriendWindowEntry>();
		entry.levelImage = Img("LevelBadge", go.transform, -450, 0, 30, 30);
		entry.levelText = Label("Level", entry.levelImage.transform, "");
		entry.nickText = Label("Nick", go.transform, "", -300, 0);
		entry.tagText = Label("Tag", go.transform, "", -120, 0);
		// The Button is added before Call, so PersistentCall's Awake finds it in a clone and hooks
		// OnTagClick.
		entry.tagText.gameObject.AddComponent<Button>();
		Call(entry.tagText.gameObject, entry, "OnTagClick");
		entry.tagInput = Field("TagInput", go.transform, -120, 0);
		// Call returns the input's object, so the SetActive(false) hides the tag input. The input
		// shares the tag text's position.
		Call(entry.tagInput.gameObject, entry, "FinishEdit").SetActive(false);
		GameObject server = RowButton("ServerButton", go.transform, entry, "ServerClick", 100, 0);
		// The flag and server text are children of the server button, so a click on either reaches
		// ServerClick.
		entry.flag = Img("Flag", server.transform, -60, 0, 30, 20);
		entry.serverText = Label("Server", server.transform, "");
		entry.lastOnlineText = Label("LastOnline", go.transform, "", 280, 0);
		entry.deleteButton = RowButton("DeleteFriendButton", go.transform, entry, "Delete", 430, 0);
		// The delete button keeps its own keyed label; RowButton gives it none.
		Label("Label", entry.deleteButton.transform, "@Misc_Delete");
		return entry;
	}

	static ClanWindowEntry ClanMemberTemplate(Transform parent)
	{
		GameObject go = Row("ClanMember", parent);
		ClanWindowEntry entry = go.AddComponent<ClanWindowEntry>();
		entry.levelImage = Img("LevelBadge", go.transform, -450, 0, 30, 30);
		entry.levelText = Label("Level", entry.levelImage.transform, "");
		entry.Crown = Img("Crown", go.transform, -400, 0, 30, 30);
		entry.nickText = Label("Nick", go.transform, "", -200, 0);
		entry.lastOnlineText = Label("LastOnline", go.transform, "", 200, 0);
		entry.deleteButton = RowButton("KickButton", go.transform, entry, "Delete", 430, 0);
		Label("Label", entry.deleteButton.transform, "@Clan_Kick");
		return entry;
	}

	static ServerLine ServerLineTemplate(Transform parent)
	{
		GameObject go = Row("ServerLine", parent);
		// Row adds no graphic, so this Image is the line's only visual; the two colours are for
		// it.
		go.AddComponent<Image>();
		ServerLine line = go.AddComponent<ServerLine>();
		line.Flag = Img("Flag", go.transform, -200, 0, 30, 20);
		line.text = Label("Info", go.transform, "", 40, 0);
		line.SelectedColor = new Color(0.6f, 1f, 0.6f, 1f);
		line.DefaultColor = Color.white;
		return line;
	}

	static GameObject Row(string name, Transform parent)
	{
		// Rows are 1000 by 40 and built inactive, so nothing on a template row wakes.
		GameObject go = Node(name, parent, 0, 0, 1000, 40);
		go.SetActive(false);
		return go;
	}

	static GameObject RowButton(string name, Transform parent, Component target, string method, float x, float y)
	{
		GameObject go = Img(name, parent, x, y, 120, 36).gameObject;
		// The Button must be on the object before its clone wakes, because PersistentCall's Awake
		// looks for it with GetComponent.
		go.AddComponent<Button>();
		return Call(go, target, method);
	}

	/// <summary>Makes the Button or InputField on go call method on target, in every clone too.</summary>
	static GameObject Call(GameObject go, Component target, string method)
	{
		PersistentCall call = go.AddComponent<PersistentCall>();
		call.target = target;
		call.method = method;
		return go;
	}

	#endregion

	#region Small makers

	static GameObject Root(string name, bool ui)
	{
		// A UI root needs a RectTransform from the start, because a Transform cannot be swapped
		// for one once components exist. Roots start inactive, so their children wait to wake.
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject World(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		// worldPositionStays false keeps the new object's local values as they are, and the next
		// line then sets the local position with z 0.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>A UI object: parented first, so components added later wake with their root.</summary>
	static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float w = 300, float h = 40)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		RectTransform rt = (RectTransform)go.transform;
		// Anchors are at the centre by default, so x and y are offsets from the parent's centre.
		// The default size is 300 by 40.
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
		return go;
	}

	static Image Img(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
	{
		return Node(name, parent, x, y, w, h).AddComponent<Image>();
	}

	static GameObject Panel(string name, Transform parent)
	{
		// The panel is the screen size read at build time, so a later screen resize does not
		// change it.
		return Img(name, parent, 0, 0, Screen.width, Screen.height).gameObject;
	}

	static T Window<T>(string name, Transform parent) where T : Component
	{
		// Every Window<T> is a centred 500 by 300 image, with the component added after the image.
		return Img(name, parent, 0, 0, 500, 300).gameObject.AddComponent<T>();
	}

	/// <summary>
	/// A text. A text that starts with "@" is a translation key: keyed, it is translated again on
	/// every enable and language change; unkeyed (for labels that code rewrites) only once.
	/// </summary>
	static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, bool keyed = true)
	{
		Text label = Node(name, parent, x, y).AddComponent<Text>();
		label.text = text;
		// A text without "@", including an empty string, gets no TranslatorHelper and shows
		// exactly as given.
		if (text.StartsWith("@"))
		{
			TranslatorHelper translator = label.gameObject.AddComponent<TranslatorHelper>();
			// With a null key, the helper translates once and then leaves the text for code to
			// rewrite.
			translator.LocalizationKey = keyed ? text : null;
		}
		return label;
	}

	static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0, bool keyed = true)
	{
		Button button = Img(name, parent, x, y, 160, 40).gameObject.AddComponent<Button>();
		// A null label means no Text child at all. An empty string still makes one, which
		// GetComponentInChildren<Text> can then find.
		if (label != null)
		{
			Label("Label", button.transform, label, 0, 0, keyed);
		}
		// With no onClick, the button has no listener until the caller adds one or gives it to a
		// component.
		if (onClick != null)
		{
			button.onClick.AddListener(onClick);
		}
		return button;
	}

	static InputField Field(string name, Transform parent, float x, float y, string hint = null)
	{
		InputField field = Img(name, parent, x, y, 300, 40).gameObject.AddComponent<InputField>();
		// The text component is an empty Label, so it never gets a TranslatorHelper.
		field.textComponent = Label("Text", field.transform, "");
		if (hint != null)
		{
			// The placeholder is keyed when the hint starts with "@", as the clan form hints do.
			field.placeholder = Label("Hint", field.transform, hint);
		}
		return field;
	}

	static T TabOf<T>(string name, Transform tabsRoot, float x) where T : Tab
	{
		Image image = Img(name, tabsRoot, x, 0, 180, 40);
		T tab = image.gameObject.AddComponent<T>();
		// The tab label starts empty and has no translator; the tab's own code fills it.
		tab.text = Label("Label", image.transform, "");
		tab.SelectedColor = Color.white;
		tab.DeselectedColor = Color.gray;
		return tab;
	}

	static void Toggle<T>(string name, Transform parent, string key, float y) where T : ToggleScript
	{
		GameObject go = Node(name, parent, 0, y, 400, 40);
		T toggle = go.AddComponent<T>();
		toggle.bg = Img("Back", go.transform, 150, 0, 64, 32);
		toggle.up = Img("Knob", toggle.bg.transform, 0, 0, 30, 30);
		toggle.onColor = new Color32(110, 200, 90, 255);
		toggle.offColor = new Color32(150, 150, 150, 255);
		// The Button covers the whole row, so a click anywhere on it calls Press.
		go.AddComponent<Button>().onClick.AddListener(toggle.Press);
		Label("Label", go.transform, key, -80, 0);
	}

	static void AccountRow<T>(string network, Transform parent, float y) where T : BaseSettingsAccountUI
	{
		GameObject go = Node(network + "Account", parent, 0, y, 1000, 80);
		Transform t = go.transform;
		T row = go.AddComponent<T>();
		Label("Network", t, network, -400, 20);
		row.networkDesc = Label(network + "Desc", t, "@Accounts_LinkDesc", -100, 20);
		row.userNameText = Label(network + "UserName", t, "", -400, -20);
		row.userIdText = Label(network + "UserId", t, "", -100, -20);
		// The link and unlink buttons share one position at x 350. The row component gets both and
		// decides which to show.
		row.linkButton = Btn(network + "LinkButton", t, "@Accounts_Link", null, 350, 0);
		row.unlinkButton = Btn(network + "UnlinkButton", t, "@Accounts_Unlink", null, 350, 0);
	}

	static LeaderBoardEntry Entry(string name, Transform parent, int place, float y)
	{
		GameObject go = Node(name, parent, 0, y, 220, 26);
		LeaderBoardEntry entry = go.AddComponent<LeaderBoardEntry>();
		entry.place = place;
		// The Text sits on the entry object itself, since Node adds no graphic. The badge and
		// marker are children drawn next to it.
		entry.text = go.AddComponent<Text>();
		entry.levelImage = Img("LevelBadge", go.transform, -100, 0, 24, 24);
		entry.levelText = Label("Level", entry.levelImage.transform, "");
		entry.buttonMarker = Node("Marker", go.transform, 120, 0, 10, 10);
		return entry;
	}

	/// <summary>A shop item whose buy button shows the price (code rewrites it), or label when free of coins.</summary>
	static T Item<T>(string name, Transform parent, string buyName, int price, float y, string label = "@Shop_Buy") where T : ShopItem
	{
		GameObject go = Node(name, parent, 0, y, 900, 70);
		T item = go.AddComponent<T>();
		item.price = price;
		// A positive price is shown as its number, for example 20 for a smile. Zero shows the
		// label instead. Either way keyed is false, so the text stays open to rewriting through
		// priceText.
		item.buyButton = Btn(buyName, go.transform, price > 0 ? price.ToString() : label, null, 350, 0, false);
		item.priceText = item.buyButton.GetComponentInChildren<Text>(true);
		return item;
	}

	static Material Mat(string name)
	{
		// Each call makes a new material, so templates never share one. The name only labels the
		// material.
		Material material = new Material(Shader.Find("Sprites/Default"));
		material.name = name;
		return material;
	}

	#endregion
}
