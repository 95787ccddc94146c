/*
 * Runs the client side of a match: it fetches the server list with retries, then turns incoming
 * network packets into spawned, moved, resized and removed board objects. Every object is
 * registered by server id in _objects, and blobs, viruses and mass also sit in their own
 * dictionaries, so spawn, remove and disconnect must update these collections together. Food is
 * queued and instantiated in FixedUpdate in batches. Coroutines send movement and recompute
 * visibility, render order, player masses and the leaderboard on fixed intervals. _playerType
 * moves to Idle on RoomJoinEnd, to InGame when the player's own PlayerConnected arrives, and back
 * to Idle or None when that player leaves or the connection drops.
 */
using events;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class GameBoard : MonoBehaviour
{
	private GameObject FoodRoot;
	private GameObject CellsRoot;
	public static GameBoard instance;
	/// <summary>
	/// Overwritten by the size in each RoomJoined packet before it is passed to GameBoardBase, so
	/// 1000 only holds until the first room join.
	/// </summary>
	public static int boardSize = 1000;
	/// <summary>
	/// Invoked after a server list parses and before ServersHolder refreshes from it; the empty
	/// lambda lets it be invoked with no null check.
	/// </summary>
	public static Action ActionServerListDownloaded = () => { };
	public static AccountInfo accInfo = new AccountInfo();
	/// <summary>
	/// Summed cell mass per team index 0 to 2, rebuilt from zero on each PlayersOrderRefresher
	/// pass; a team value outside that range throws inside that pass's try and is logged.
	/// </summary>
	public static int[] TeamMass = new int[3];

	private Vector3 _lastVelocity;
	private Dictionary<int, Player> _players = new Dictionary<int, Player>();
	/// <summary>
	/// -1 means no authenticated player; set from a successful AuthLoginResult and reset to -1 on
	/// disconnect.
	/// </summary>
	private static int _myPlayerId = -1;
	/// <summary>
	/// -1 means no spectate target; SpectrateForTheTopPlayer sets it to the heaviest player's id.
	/// </summary>
	private static int _mySpectratePlayerId = -1;

	private static PlayerType _playerType = PlayerType.None;
	private static Dictionary<int, MassController> _massCells = new Dictionary<int, MassController>();
	private static Dictionary<int, PlayerController> _playersCells = new Dictionary<int, PlayerController>();
	private static Dictionary<int, VirusController> _virusCells = new Dictionary<int, VirusController>();
	/// <summary>
	/// Holds blobs and viruses only, for render ordering; mass and food are never added.
	/// </summary>
	private static List<CellController> _sortedCells = new List<CellController>();
	/// <summary>
	/// Cells the camera follows: the player's own blobs while playing, or the spectated player's
	/// blobs.
	/// </summary>
	private static BacteriaActor _me = new BacteriaActor();
	/// <summary>
	/// Latches while Escape is held so the Escape action runs once, on release.
	/// </summary>
	private bool EscapePressed;

	/// <summary>
	/// Every spawned object by server id, food included; this decides whether an id counts as known
	/// for spawn, mass change and removal.
	/// </summary>
	private static Dictionary<int, Component> _objects = new Dictionary<int, Component>();
	private List<Player> _playersSortedByMass = new List<Player>();
	/// <summary>
	/// Food received but not yet instantiated; FixedUpdate drains it and RemoveObject can drop
	/// entries from it.
	/// </summary>
	private LinkedList<SpawnObjects.ObjectStruct> _foodToSpawn = new LinkedList<SpawnObjects.ObjectStruct>();

	//支持continue游戏
	private bool gameStarted = false;

	//通用板脚本
	private GameBoardBase gameBoardBase;

	public static GameBoard Instance { get { return instance; } }
	public Camera battleCamera
	{
		get { return gameBoardBase.battleCamera; }
	}


	public enum PlayerType
	{
		None = 0,
		Idle = 1,
		InGame = 2,
		Spectrator = 3
	}

    
	public static int playerId
	{
		get { return _myPlayerId; }
	}

	public static int clanId
	{
		get { return accInfo.clanId; }
	}

	public static int spectratePlayerId
	{
		get { return _mySpectratePlayerId; }
	}

	public static bool isPlaying
	{
		get { return _playerType == PlayerType.InGame; }
	}

	public static bool isSpectrator
	{
		get { return _playerType == PlayerType.Spectrator; }
	}

	private void Awake()
	{

		
		// Set in Awake so other objects can use GameBoard.Instance in their own Start.
		instance = this;
	}

	private void Start()
	{

		gameBoardBase = GameBoardBase.Instance;

		GameStartPanel.instance.gameObject.SetActive(true);
		GameStartPanel.instance.HideBattleControls();
		ChatWindow.instance.gameObject.SetActive(true);
		// Keeps coroutines and the connection running while the window is unfocused.
		Application.runInBackground = true;
		Application.targetFrameRate = 40;
		StartCoroutine(VelocitySender());
		FoodRoot = GameObject.Find("FoodRoot");
		CellsRoot = GameObject.Find("CellsRoot");
		StartCoroutine(RefreshPlayerVisiblity());
		StartCoroutine(SortingOrderRefresher());
		StartCoroutine(PlayersOrderRefresher());
		ObjectEater.Instance.EatObjectHandler += EatObject;
		NetworkManager.Instance.DisconnectHandler += OnDisconnect;
		NetworkManager.Instance.AddPacketHook(ProcessNetPacket);
		GameBoardBase.AddSplitClickHandler(Split);
		GameBoardBase.AddShootClickHandler(ShootMass);

		// WebGL builds start the connection from OnEnable instead.
		if (Application.platform != RuntimePlatform.WebGLPlayer)
		{
			StartGameConnection();
		}
	}

	void OnEnable()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			// With a social layer in use that is not ready yet, nothing is started here.
			if (!SocialWebManager.IsSocial || SocialWebManager.IsReady)
			{
				StartGameConnection();
			}
		}
	}

	public void StartGameConnection()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		if (gameStarted)
		{
			return;
		}
		gameStarted = true;

		// The callback maps each ServerListState to one UI outcome: connect, disconnected screen,
		// long reconnect or update popup.
		StartCoroutine(DownloadServerlist(delegate (ServerListState state, string message)
		{
			switch (state)
			{
				case ServerListState.SUCCESS:
					ServersHolder.ConnectToServer();
					ServersListPanel.Instance.GotServerlistAtStart();
					break;

				case ServerListState.ERROR:
					GameStartPanel.OnDisconnected();
					break;

				case ServerListState.NO_SERVERS:
					GameStartPanel.instance.SetTitle("All servers offline, please try later");
					GameStartPanel.LongReconnect();
					break;

				case ServerListState.NEED_UPDATE:
					UpdatePopup.Show();
					break;
			}
		}));
	}

	/// <summary>
	/// Tries the request up to four times, with a five-second countdown after each failure. If all
	/// attempts fail, it only sets the start panel title and ends without invoking cb.
	/// </summary>
	public IEnumerator DownloadServerlist(Action<ServerListState, string> cb)
	{
		GameStartPanel gsp = FindObjectOfType<GameStartPanel>();
		JSONNode config = null;
		int retry = 0;
		string contents = string.Empty;

		while (true)
		{
			string platform = Application.platform.ToString();
			
			string proto = "https";
			string uristring = proto + "://serverlist.example/serverlist.php?bundleCode=" + Config.BUNDLE_CODE + "&platform=" + platform;

			WWW www = new WWW(uristring);
			
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				contents = www.text;
				www.Dispose();
				break;
			}

			Debug.LogError("Error getting Server List: " + www.error);
			www.Dispose();

			int seconds = 5;
			// Counts down 5, 4, 3, 2, 1 on the title, one second per step.
			while (seconds > 0)
			{
				gsp.SetTitle("No connection to server, retry in " + seconds);
				yield return new WaitForSeconds(1f);
				seconds--;
			}

			retry++;

			// After the fourth failure retry becomes 4, which exceeds 3, so the coroutine stops.
			if (retry > 3)
			{
				Debug.LogError("ServerList host is unreachable");
                gsp.SetTitle("Server is unreachable, please try later");
                yield break;
			}

			gsp.SetTitle("Connecting...");
		}

		// A parse failure reports ERROR once and stops.
		try	{
			config = JSON.Parse(contents);
		} catch {
			cb(ServerListState.ERROR, "Error parsing config");
			yield break;
		}

		// Any exception from here on reports ERROR with "Unknown error".
		try {

		// A server-side error shows its message; only code 100 invokes cb (NEED_UPDATE), and any
		// other code ends with no callback.
		if (config ["error_code"] != null)
		{
			GameStartPanel.instance.SetTitle((string)config ["error_msg"]);

			if (config ["error_code"].AsInt == 100)
			{
				cb(ServerListState.NEED_UPDATE, string.Empty);
			}

			yield break;
		}

		// The chat connection is started before the config is checked for emptiness.
		if (config ["chat"] ["uri"] != null)
		{
			ChatWindow.Connected((string)config ["chat"] ["uri"], (string)config ["chat"] ["secureUri"], (string)config ["chat"] ["rooms"]);
		}

		if (config == null || config.Count == 0)
		{
			Debug.LogError("ServerList is empty");
			cb(ServerListState.NO_SERVERS, "config empty");
			yield break;
		}

		// Order matters: the ads system is set and listeners are notified before ServersHolder is
		// refreshed, and the cluster count is checked only after that refresh.
		SettingsManager.VideoAdsSystem = (string)config ["ads"];
		ActionServerListDownloaded();
		ServersHolder.Refresh(config);

		if (ServersHolder.ClusterCount() == 0)
		{
			Debug.LogError("No servers found...");
			cb (ServerListState.NO_SERVERS, string.Empty);
			yield break;
		}

		cb(ServerListState.SUCCESS, string.Empty);

		} catch {
			cb(ServerListState.ERROR, "Unknown error");
		}
	}

	public enum ServerListState
	{
		SUCCESS,
		NO_SERVERS,
		NEED_UPDATE,
		ERROR
	}

	/// <summary>
	/// Only food still registered in _objects is removed and animated toward the eating cell. A
	/// later RemoveObject for that id then finds nothing in _objects and searches the food queue
	/// instead.
	/// </summary>
	void EatObject(CellController cell, Food food)
	{
		if (_objects.ContainsKey(food.FoodId) && _objects[food.FoodId] is Food)
		{
			_objects.Remove(food.FoodId);
			food.DestroyBy(cell.transform.position);
		}
		else
		{
			food.OnComplete();
		}
	}

	/// <summary>
	/// Destroys the GameObject of every registered object, food included, then empties every
	/// collection. END_PLAYING is fired only if the player was InGame before the type is reset to
	/// None.
	/// </summary>
	void OnDisconnect()
	{
		
		ServersHolder.ResetConnected();

		foreach (var component in _objects.Values)
		{
			Destroy(component.gameObject);
		}

		_foodToSpawn.Clear();
		_players.Clear();
		_playersSortedByMass.Clear();
		_objects.Clear();
		_playersCells.Clear();
		_virusCells.Clear();
		_massCells.Clear();
		_sortedCells.Clear();

		_myPlayerId = -1;
		_me.Clear();

		if (_playerType == PlayerType.InGame)
		{
			BasicEventSystem.FireEvent(BasicEvent.END_PLAYING, null);
		}

		_playerType = PlayerType.None;
		BasicEventSystem.FireEvent(BasicEvent.DISCONNECTED, null);

	}

	/// <summary>
	/// Mass-weighted mean of the player's cell positions. For cells at x=0 with mass 10 and x=30
	/// with mass 20, x is (0 + 600) / 30 = 20. A player with no cells gets Vector3.zero.
	/// </summary>
	public Vector3 MassCenter(int playerId)
	{
		Vector3 result = new Vector3(0, 0, 0);
		float mass = 0;

		foreach (var colony in _playersCells.Values)
		{
			if (colony.OwnerId != playerId)
			{
				continue;
			}

			mass += colony.GetMass();
			result.x += colony.transform.position.x * colony.GetMass();
			result.y += colony.transform.position.y * colony.GetMass();
		}

		if (mass == 0)
		{
			return Vector3.zero;
		}

		result /= mass;
		result.z = 0;
		return result;
	}

	void Update()
	{
		HandleCamera();

		if (Input.GetKey(KeyCode.Escape))
		{
			EscapePressed = true;
		}
		else if (EscapePressed)
		{
			EscapePressed = false;
			// None or Idle closes an open chat or else quits; InGame or Spectrator toggles the
			// menu popup.
			switch (_playerType)
			{
				case PlayerType.None:
				case PlayerType.Idle:
					if (!ChatWindow.instance.isClosed)
					{
						ChatWindow.instance.Close();
					}
					else
					{
						Application.Quit();
					}

					break;

				case PlayerType.InGame:
				case PlayerType.Spectrator:
					if (MenuPopup.instance.isHidden == false)
					{
						MenuPopup.Close();
					}
					else
					{
						MenuPopup.Show();
					}

					break;
			}
		}
	}

	/// <summary>
	/// Instantiates at most 500 queued foods per physics step, so 1200 queued foods spawn as 500,
	/// 500 and 200 over three steps. A queued id that already maps to food just moves that food,
	/// and an id held by a non-food object is dropped.
	/// </summary>
	void FixedUpdate()
	{
		int count = Mathf.Min(_foodToSpawn.Count, 500);
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				SpawnObjects.ObjectStruct f = _foodToSpawn.First.Value;
				_foodToSpawn.RemoveFirst();
				if (_objects.ContainsKey(f.id))
				{
					if (_objects[f.id] is Food)
					{
						_objects[f.id].transform.position = new Vector3(f.x, f.y, 0);
					}
				}
				else
				{
					GameObject gameObj = Spawner.Spawn(Spawner.Type.Food);
					gameObj.transform.position = new Vector3(f.x, f.y, 0);
					var foodComponent = gameObj.GetComponent<Food>();
					foodComponent.Setup();
					foodComponent.FoodId = f.id;
					foodComponent.enabled = false;
					_objects.Add(f.id, foodComponent);
				}
			}
		}
	}

	void Split(Vector2 worldPoint)
	{
		NetworkManager.Instance.SendPacket(new RequestAction(worldPoint, RequestAction.BlobAction.Split));
	}


	/// <summary>
	/// The shoot request carries the emoticon skin id alongside the target point.
	/// </summary>
	void ShootMass(Vector2 worldPoint)
	{
		int skinId = EmoticonPanel.GetSkinId();
		NetworkManager.Instance.SendPacket(new RequestAction(worldPoint, RequestAction.BlobAction.Shoot, skinId));
	}

	IEnumerator VelocitySender()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.15f);
			// Every 0.15 s a move is sent, but only while the player has cells, the server has
			// authenticated it, and it is InGame.
			if (_me.Count == 0 ||
				NetworkManager.Instance.NetworkState != NetworkManager.NetState.ServerAuthed ||
				_playerType != PlayerType.InGame)
			{
				continue;
			}

			NetworkManager.Instance.SendPacket(new RequestMove(GameBoardBase.GetMovePoint(), GameBoardBase.GetCursorNormal()));
		}
	}

	private void HandleCamera()
	{
		gameBoardBase.HandleCameraByActor(_me);
	}

	private static float pauseTime = 0;
	/// <summary>
	/// On resume after a pause longer than 120 seconds the connection is dropped; pauseTime is
	/// static, so it survives across instances.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			pauseTime = Time.realtimeSinceStartup;
		}
		else
		{
			var secondsSincePause = Time.realtimeSinceStartup - pauseTime;

			if (secondsSincePause > 120)
			{
				NetworkManager.Instance.Disconnect();
			}
		}
	}

	public bool IsOnline(int playerId)
	{
		return _players.ContainsKey(playerId);
	}

	public bool IsVisible(int playerId)
	{
		return _players.ContainsKey(playerId) && _players[playerId].isVisible;
	}

	public bool TeamMate(int friendId)
	{
		// Returns false if either the friend or the local player is not in the room.
		if (!_players.ContainsKey(friendId) || !_players.ContainsKey(_myPlayerId))
		{
			return false;
		}

		return _players[_myPlayerId].team == _players[friendId].team;
	}

	/// <summary>
	/// Once per second every player is marked invisible, then marked visible again if any of its
	/// known cells reports IsVisible.
	/// </summary>
	IEnumerator RefreshPlayerVisiblity()
	{
		while (true)
		{
			foreach (var player in _players.Values)
			{
				player.isVisible = false;
			}

			foreach (var cell in _playersCells.Values)
			{
				if (cell.IsVisible() && _players.ContainsKey(cell.OwnerId))
				{
					_players[cell.OwnerId].isVisible = true;
				}
			}

			yield return new WaitForSeconds(1);
		}
	}

	public void Spectrate(bool spec)
	{
		// Clearing the target makes the next spectate pass pick the top player afresh.
		_mySpectratePlayerId = -1;
		if (spec)
		{
			_playerType = PlayerType.Spectrator;
			// Started by name, so the StopCoroutine below stops this loop.
			StartCoroutine("SpectrateForTheTopPlayer");
		}
		else
		{
			StopCoroutine("SpectrateForTheTopPlayer");
			_playerType = PlayerType.Idle;
			_me.Clear();
		}
	}

	/// <summary>
	/// Every 5 s it follows the first entry of _playersSortedByMass and rebuilds _me only when that
	/// player changes. Cells spawned later for the target join _me through isMyspectrateTarget in
	/// SpawnObjects, and an empty player list clears the target.
	/// </summary>
	IEnumerator SpectrateForTheTopPlayer()
	{
		while (isSpectrator)
		{
			if (_playersSortedByMass.Count > 0)
			{
				Player topPlayer = _playersSortedByMass[0];
				if (topPlayer.id != _mySpectratePlayerId)
				{
					_me.Clear();
					_mySpectratePlayerId = topPlayer.id;
					foreach (PlayerController cellController in _playersCells.Values)
					{
						if (cellController.OwnerId == _mySpectratePlayerId)
						{
							_me.AddCell(cellController);
						}
					}
				}
			}
			else
			{
				_me.Clear();
				_mySpectratePlayerId = -1;
			}

			yield return new WaitForSeconds(5);
		}
	}

	/// <summary>
	/// Every 0.25 s the cells are sorted by ascending mass, with ObjectId breaking ties. Each cell
	/// then gets a base order 3 above the previous one, so three cells get 10, 13 and 16 and
	/// heavier cells get higher orders.
	/// </summary>
	IEnumerator SortingOrderRefresher()
	{
		while (true)
		{
			try
			{
				int order = 10;
				if (_sortedCells.Count > 1)
				{
					_sortedCells.Sort((p1, p2) =>
						{
							int result = p1.GetMass().CompareTo(p2.GetMass());
							if (result == 0)
							{
								result = p1.ObjectId.CompareTo(p2.ObjectId);
							}

							return result;
						});

					foreach (var cc in _sortedCells)
					{
						cc.ResortRenderOrder(order);
						order += 3;
					}
				}
			}
			catch
			{
				Debug.LogError("Something wrong in SortingOrderRefresher");
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// Waits while the room is empty. Each pass rebuilds player and team masses from scratch, skips
	/// cells whose owner is unknown, and sorts players by descending mass for the leaderboard and
	/// spectating.
	/// </summary>
	IEnumerator PlayersOrderRefresher()
	{
		while (true)
		{
			while (_players == null || _players.Count == 0)
			{
				yield return new WaitForSeconds(0.5f);
			}

			try
			{
				int i = 0;
				while (i <= 2)
				{
					TeamMass[i] = 0;
					i++;
				}
				foreach (var p in _players.Values)
				{
					p.mass = 0;
				}

				foreach (var cell in _playersCells.Values)
				{
					if (!_players.ContainsKey(cell.OwnerId))
					{
						continue;
					}
					var player = _players[cell.OwnerId];
					player.mass += cell.Mass;
					TeamMass[player.team] += cell.Mass;
				}

				if (_playerType == PlayerType.InGame && _players.ContainsKey(_myPlayerId))
				{
					Player me = _players[_myPlayerId];
					ScoreManager.SetScore(me.mass);
				}

				_playersSortedByMass.Sort((p1, p2) => p2.mass.CompareTo(p1.mass));

				LeaderboardPanel.UpdateInfo(_playersSortedByMass);
			}
			catch
			{
				Debug.LogError("Something wrong in PlayersRefresher");
			}

			yield return new WaitForSeconds(0.51f);
		}
	}

	/// <summary>
	/// SendMessage packets are ignored here. Each other type goes to its handler, and an unmatched
	/// type is logged unless the packet reports it handled itself.
	/// </summary>
	private void ProcessNetPacket(Packet toProcess)
	{
		if (toProcess is SendMessage)
		{
			return;
		}

		if (toProcess is AuthLoginResult)
		{
			AuthLoginResultProcess(toProcess as AuthLoginResult);
		}
		else if (toProcess is RoomJoined)
		{
			RoomJoin(toProcess as RoomJoined);
		}
		else if (toProcess is SpawnObjects)
		{
			SpawnObjects(toProcess as SpawnObjects);
		}
		else if (toProcess is MoveObjects)
		{
			MoveObjects(toProcess as MoveObjects);
		}
		else if (toProcess is ChangeMass)
		{
			ChangeMass(toProcess as ChangeMass);
		}
		else if (toProcess is RemoveObject)
		{
			RemoveObject(toProcess as RemoveObject);
		}
		else if (toProcess is PlayerDisconnected)
		{
			PlayerDisconnected(toProcess as PlayerDisconnected);
		}
		else if (toProcess is PlayerConnected)
		{
			PlayerConnected(toProcess as PlayerConnected);
		}
		else if (toProcess is RoomJoinEnd)
		{
			RoomJoinEnd(toProcess as RoomJoinEnd);
		}
		else if (toProcess is CoinsGained)
		{
			CoinsGained(toProcess as CoinsGained);
		}
		else if (toProcess is ShopInfo)
		{
			ShopInfo(toProcess as ShopInfo);
		}
		else if (toProcess is FriendList)
		{
			FriendList(toProcess as FriendList);
		}
		else if (!toProcess.isProcessedByPacket())
		{
			Debug.LogWarning("Net packet not processed: " + toProcess.GetType());
		}
	}

	private void AuthLoginResultProcess(AuthLoginResult packet)
	{
		switch (packet.result)
		{
			case AuthLoginResult.RESULT_OK:
			{
				// Setting ServerAuthed is what lets VelocitySender start sending moves.
				NetworkManager.Instance.NetworkState = NetworkManager.NetState.ServerAuthed;
				PurchaseManager.sync();
				Debug.Log("Authed");
				_myPlayerId = packet.playerId;
				Debug.Log("Player ID: " + _myPlayerId);
				break;
			}
			case AuthLoginResult.RESULT_WRONG_VERSION:
			{
				GameStartPanel.instance.SetTitle("Client outdated, Please update!");
				UpdatePopup.Show();
				Debug.LogError("Wrong version");
				break;
			}
			case AuthLoginResult.RESULT_UNKNOWN_ERROR:
			{
				Debug.Log("Unknown error");
				break;
			}
		}
	}

	private void RoomJoin(RoomJoined packet)
	{
		GameStartPanel.OnRoomJoined();
		GameBoard.boardSize = packet.size;
		ServersHolder.SetConnectedRoom(packet.type, packet.id);
		// A team room shows the teams indicator in place of the leaderboard, and any other room
		// does the reverse.
		if (packet.type == RoomType.Team)
		{
			TeamsIndicator.Enable();
			LeaderboardPanel.Disable();
		}
		else 
		{
			TeamsIndicator.Disable();
			LeaderboardPanel.Enable();
		}
		
		gameBoardBase.SetBoardSize(boardSize);
		ServersListPanel.Instance.OnConnectedToRoom();
	}

	/// <summary>
	/// The player's cells are only stopped here; they stay registered until a RemoveObject packet
	/// removes them.
	/// </summary>
	private void PlayerDisconnected(PlayerDisconnected packet)
	{
		if (!_players.ContainsKey(packet.id))
		{
			return;
		}

		Player player = _players[packet.id];
		_players.Remove(player.id);
		_playersSortedByMass.Remove(player);

		foreach (var cell in _playersCells.Values)
		{
			if (cell.OwnerId == packet.id)
			{
				cell.Stop();
			}
		}

		if (isPlaying && FriendsHolder.IsFriend(player.id))
		{
			MarkerManager.instance.Refresh();
		}


		// Losing the local player drops back to Idle, empties _me and shows the start panel with
		// the remaining player count.
		if (player.isMe)
		{
			BasicEventSystem.FireEvent(BasicEvent.END_PLAYING, null);
			_playerType = PlayerType.Idle;
			_me.Clear();
			GameStartPanel.Show("Try again! Room online: " + _players.Count);
			MarkerManager.instance.Stop();
		}
		else if (_playerType == PlayerType.Idle)
		{
			GameStartPanel.Online(_players.Count);
		}
	}

	private void PlayerConnected(PlayerConnected packet)
	{      
		Player player = new Player(packet);
		// A repeated player id makes Dictionary.Add throw.
		_players.Add(player.id, player);
		_playersSortedByMass.Add(player);

		if (isPlaying && FriendsHolder.IsFriend(player.id))
		{
			MarkerManager.instance.Refresh();
		}

		if (player.isMe)
		{

			BasicEventSystem.FireEvent(BasicEvent.START_PLAYING, null);
			_playerType = PlayerType.InGame;
			GameStartPanel.Instance.ShowBattleControls();
			GameStartPanel.Hide(false);
			MarkerManager.instance.Refresh();
			Joystick.Reset();

			// The mass display setting is applied to every PlayerController in the scene, not only
			// the player's own.
			bool showMass = accInfo.isShowMass();

			foreach (var pc in FindObjectsOfType<PlayerController>())
			{
				pc.SetMassShowBooster(showMass);
			}

		}
		else if (_playerType == PlayerType.Idle)
		{
			GameStartPanel.Online(_players.Count);
		}
	}

	/// <summary>
	/// An id that already maps to food is completed and replaced by the new object. An id held by
	/// any other type is logged and the new object is skipped, so the existing object stays.
	/// </summary>
	private void SpawnObjects(SpawnObjects packet)
	{
		foreach (var o in packet.objectsList)
		{
			if (_objects.ContainsKey(o.id))
			{
				if (_objects[o.id] is Food)
				{
					(_objects[o.id] as Food).OnComplete();
					_objects.Remove(o.id);
				}
				else
				{
					Debug.LogError("Already contains object: " + o.id + " oldtype: " + (_objects[o.id]).GetType() + " newtype:" + o.type);
					continue;
				}
			}

			switch (o.type)
			{
				case BattleObjectType.Food:
					// Food is not instantiated here; FixedUpdate does it in batches.
					_foodToSpawn.AddLast(o);

					break;
				case BattleObjectType.Blob:
					GameObject cellObject = Spawner.Spawn(Spawner.Type.Cell);
					cellObject.transform.position = new Vector3(o.x, o.y, 0);
					PlayerController colony = cellObject.GetComponent<PlayerController>();
					colony.Init(o.id, o.owner, o.mass);

					if (packet.inertia)
					{
						colony.SetInertia(o.inertia);
				
					}

					Material m = SkinsManager.GetMaterial(o.skinId, o.materialId, o.color);

					colony.SetMaterial(m);

					// A cell whose owner is not in the room gets a null nick in white.
					if (!_players.ContainsKey(o.owner))
					{
						colony.SetNick(null, Color.white);
					}
					else if (_players.ContainsKey(o.owner))
					{
						colony.SetNick(_players[o.owner].NameWithClanTag, SkinsManager.GetNickColor(o.skinId));
					}

					_playersCells.Add(o.id, colony);
					_objects.Add(o.id, colony);
                    
					// Own cells, or cells of the spectated player, join the camera group.
					if (colony.isMe || colony.isMyspectrateTarget)
					{
						_me.AddCell(colony);
					}

					_sortedCells.Add(colony);
					break;
				case BattleObjectType.Virus:
					GameObject virusObject = Spawner.Spawn(Spawner.Type.Virus);
					virusObject.transform.position = new Vector3(o.x, o.y, 0);
					VirusController virus = virusObject.GetComponent<VirusController>();
					virus.Init(o.id, (int)o.mass);
					if (packet.inertia)
					{
						virus.SetInertia(o.inertia);
					}

					_objects.Add(o.id, virus);
					_virusCells.Add(o.id, virus);
					_sortedCells.Add(virus);
					break;
				case BattleObjectType.Mass:
					GameObject massObject = Spawner.Spawn(Spawner.Type.Mass);
					massObject.transform.position = new Vector3(o.x, o.y, 0);
					MassController massC = massObject.GetComponent<MassController>();
					massC.Init(o.id, o.mass);
					MassSkin massSkin = (MassSkin)o.skinId;
					
					// An unknown mass skin is logged and falls back to Default, and any
					// Default-skinned mass takes its neutral color from the packet.
					if (gameBoardBase.massMaterialsCached.ContainsKey(massSkin))
					{
						massC.SetMaterial(gameBoardBase.massMaterialsCached[massSkin]);
					}
					else 
					{
						Debug.LogError("Mass material not found: " + massSkin);
						massSkin = MassSkin.Default;
						massC.SetMaterial(gameBoardBase.massMaterialsCached[MassSkin.Default]);
					}

					if (massSkin == MassSkin.Default) 
					{
						massC.SetNeutralMassColor(o.color);
					}
					if (packet.inertia)
					{
						massC.SetInertia(o.inertia);
					}

					_objects.Add(o.id, massC);
					_massCells.Add(o.id, massC);
					break;
			}
		}
	}

	private void RoomJoinEnd(RoomJoinEnd packet)
	{
		// Becoming Idle here comes before the scheduled packets are flushed.
		_playerType = PlayerType.Idle;
		GameStartPanel.OnRoomJoinEnd(_players.Count);
		SendScheduled();
		// The rating prompt is checked only for a known local player whose level is above 4.
		if (_players.ContainsKey(_myPlayerId) && _players[_myPlayerId].level > 4)
		{
			RateUs.Check();
		}

		BasicEventSystem.FireEvent(BasicEvent.JOINED_ROOM, null);
	}

	/// <summary>
	/// Only player blobs receive positions and velocities; ids of other objects are skipped.
	/// </summary>
	private void MoveObjects(MoveObjects packet)
	{
		foreach (var o in packet.objectsList)
		{
			if (!_playersCells.ContainsKey(o.id))
			{
				continue;
			}

			var c = _playersCells[o.id];

			c.SetVelocity(o.velocity, o.x, o.y);
		}
	}

	/// <summary>
	/// The packet carries absolute masses, which are turned into deltas: a cell at 40 with a packet
	/// value of 55 gets AddMass(15). Food and unknown ids are skipped.
	/// </summary>
	void ChangeMass(ChangeMass packet)
	{
		foreach (var id in packet.masses.Keys)
		{
			if (!_objects.ContainsKey(id))
			{
				continue;
			}

			var component = _objects[id];
			if (!(component is CellController))
			{
				continue;
			}

			int mass = packet.masses[id];
			CellController cc = component as CellController;
			cc.AddMass(mass - cc.GetMass());
		}
	}

	private void RemoveObject(RemoveObject packet)
	{
		foreach (var id in packet.objIds)
		{
			if (_objects.ContainsKey(id))
			{
				var component = _objects[id];
				_objects.Remove(id);

				if (component is Food)
				{
					(component as Food).OnComplete();
				}
				else if (component is PlayerController)
				{
					var c = component as CellController;
					_me.RemoveCell(c);
					_playersCells.Remove(c.ObjectId);
					_sortedCells.Remove(c);
					
					// Every remaining player cell drops the removed cell as a neighbour before it
					// is destroyed.
					foreach (var cell in _playersCells.Values)
					{
						cell.RemoveNeighbour(c);
					}
					c.HideAndDestroy();

				}
				else if (component is VirusController)
				{
					VirusController v = component as VirusController;
					_virusCells.Remove(v.ObjectId);
					_sortedCells.Remove(v);

					foreach (var cell in _playersCells.Values)
					{
						cell.RemoveNeighbour(v);
					}

					v.HideAndDestroy();
				}
				else if (component is MassController)
				{
					// Mass objects are never in _sortedCells, so only _massCells is updated.
					var v = component as CellController;
					_massCells.Remove(v.ObjectId);
					v.HideAndDestroy();
				}
			}
			else
			{
				// Food still queued for FixedUpdate is dropped from the queue, so it is never made.
				for (var queued = _foodToSpawn.First; queued != null; queued = queued.Next)
				{
					if (queued.Value.id == id)
					{
						_foodToSpawn.Remove(queued);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// An unknown blob or a non-positive amount only stores the server balance. Otherwise the coins
	/// are animated from the cell's position, and the balance is not set here.
	/// </summary>
	private void CoinsGained(CoinsGained packet)
	{
		int id = packet.blobId;
		int coins = packet.coinsGained;

		if (!_playersCells.ContainsKey(id) || coins <= 0)
		{
			accInfo.coins = packet.balance;

			return;
		}

		CellController c = _playersCells[id];

		CoinsManager.AddCoins(coins, c.transform.position);
	}

	private void ShopInfo(ShopInfo packet)
	{
		JSONNode result = JSON.Parse(packet.json);

		// Walks a two-level JSON tree of groups and their items; items without goodTypeId are
		// skipped, and missing numeric fields read as 0.
		foreach ( JSONNode typeNode in result.Children ) {
			foreach ( JSONNode item in typeNode.Children ) {
				if ( item["goodTypeId"] == null ) {
					continue;
				}
				GoodType type = (GoodType)item["goodTypeId"].AsInt;
				int price = item["price"].AsInt;
				int amount = item["amount"].AsInt;
				int time = item["time"].AsInt;
				int percent = item["percent"].AsInt;
				int goodId = item["goodId"].AsInt;
				ShopPopup.instance.RefreshGoodInfo(type, goodId, price, time, amount, percent);
			}
		}


	}

	private void FriendList(FriendList packet)
	{
		FriendsHolder.RefreshWithPacket(packet);

		if (isPlaying)
		{
			MarkerManager.instance.Refresh();
		}

		// A friend click that was pending is consumed here and opens the friends window once.
		if (GameStartPanel.friendClicked)
		{
			GameStartPanel.friendClicked = false;
			FriendsWindow.instance.Show();
		}
	}

	/// <summary>
	/// Outgoing packets held until RoomJoinEnd calls SendScheduled.
	/// </summary>
	private List<INetOutPacket> scheduledPackets = new List<INetOutPacket>();

	public void ScheduleOnConnect(INetOutPacket packet)
	{
		scheduledPackets.Add(packet);
	}

	public void SendScheduled()
	{
		try
		{
			foreach (INetOutPacket p in scheduledPackets)
			{
				NetworkManager.Instance.SendPacket(p);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Error in scheduled packets: " + e.Message);
		}

		// The list is cleared even if a send throws, so packets after the failing one are dropped.
		scheduledPackets.Clear();
	}
}
