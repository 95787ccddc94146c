/*
 * A server browser page in which each tab stands for a room type. The selected tab's rooms from
 * ServersHolder are sorted and shown as pooled ServerLine rows. After GotServerlistAtStart, a
 * coroutine downloads the list again every 10 seconds while the page is active, and each success
 * rebuilds the rows. Clicking a row stores a selection that a frame highlights. ClickPlay copies
 * that selection into SettingsManager when it differs from the room ServersHolder reports as
 * connected. Enabling the page resets the tab and the selection to the connected room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServersListPanel : TabManager
{
	static ServersListPanel instance;
	public static ServersListPanel Instance { get { return instance; } }

	public GameObject PageRoot;
	public Image SelectFrame;

	RoomType selectedRoomType;
	ClusterType selectedCluster;
	/// <summary>
	/// -1 means nothing is selected; IsReconnectNeeded tests selectedRoomId for this.
	/// </summary>
	int selectedServerId = -1;
	int selectedRoomId = -1;
	//Connected values located in ServersHolder

	float lastRealTimeChecked;
	/// <summary>
	/// Cluster ids in display order, with the preferred cluster first.
	/// </summary>
	List<int> sortedClusterOrder = new List<int>();
	/// <summary>
	/// The rows on the page, kept in the same order as the sorted rooms.
	/// </summary>
	List<ServerLine> roomLines = new List<ServerLine>();

	protected override void Awake()
	{
		base.Awake();
		instance = this;

		// Rows already under PageRoot are destroyed, so roomLines accounts for every row on the
		// page.
		foreach (ServerLine line in PageRoot.GetComponentsInChildren<ServerLine>(true))
			Destroy(line.gameObject);

		OrderClusters();
	}

	void OrderClusters()
	{
		sortedClusterOrder.Clear();
		switch (SettingsManager.desiredCluster)
		{
			case ClusterType.en:
				sortedClusterOrder.Add(1);
				sortedClusterOrder.Add(3);
				sortedClusterOrder.Add(2);
				break;
			case ClusterType.ru:
				sortedClusterOrder.Add(2);
				sortedClusterOrder.Add(3);
				sortedClusterOrder.Add(1);
				break;
			case ClusterType.eu:
				sortedClusterOrder.Add(3);
				sortedClusterOrder.Add(1);
				sortedClusterOrder.Add(2);
				break;
		}
		// Any enum values not placed above are appended, so IndexOf in the sort finds every
		// cluster.
		foreach (ClusterType cl in System.Enum.GetValues(typeof(ClusterType)))
			if (!sortedClusterOrder.Contains((int)cl))
				sortedClusterOrder.Add((int)cl);
	}

	public void SelectServer(ServerLine line)
	{
		SelectFrame.gameObject.SetActive(true);
		SelectFrame.transform.position = line.transform.position;

		selectedCluster = line.Cluster;
		selectedServerId = line.serverId;
		selectedRoomId = line.roomId;
		selectedRoomType = line.roomtype;

		// With no socket connection, the choice is written to SettingsManager immediately.
		if (!NetworkManager.IsSocketConnected)
			ClickPlay();
	}

	public override void SelectTab(Tab tab)
	{
		base.SelectTab(tab);
		RefreshServerLines();
	}

	public void GotServerlistAtStart()
	{
		lastRealTimeChecked = Time.realtimeSinceStartup;

		RefreshServerLines();
		//Refreshing timer, started by name so OnEnable can stop it
		StartCoroutine("RefreshServerList");
	}

	public void OnConnectedToRoom()
	{
		selectedCluster = ServersHolder.ConnectedCluster;
		selectedRoomId = ServersHolder.ConnectedRoom;
		selectedServerId = ServersHolder.ConnectedServer;

		RefreshConnectedLine();
		RefreshSelectedLine();
	}

	void OnEnable()
	{
		// Before the first list arrives the coroutine was never started, so nothing is restarted
		// here.
		if (lastRealTimeChecked != 0)
		{
			//Resetting
			StopCoroutine("RefreshServerList");
			//But fresh
			StartCoroutine("RefreshServerList");
		}

		DeselectAllTabs();
		//Select tab by connected info
		foreach (Tab tab in tabs)
		{
			RoomType tabRoomType = (tab as ServerTab).roomType;
			if (tabRoomType == ServersHolder.ConnectedRoomType)
			{
				SelectTab(tab);
				this.selectedRoomType = tabRoomType;
			}
		}
		// Replaces any earlier pick with the connected room, so the frame marks that room.
		OnConnectedToRoom();
	}

	IEnumerator RefreshServerList()
	{
		while (true)
		{
			// Polls every 0.2 s until the object is active and 10 seconds have passed since the
			// last download.
			while (!gameObject.activeInHierarchy || Time.realtimeSinceStartup - lastRealTimeChecked < 10) //10 seconds
				yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(GameBoard.instance.DownloadServerlist((state, message) =>
			{
				switch (state)
				{
					case GameBoard.ServerListState.SUCCESS:
					case GameBoard.ServerListState.NO_SERVERS:
						RefreshServerLines();
						break;
					case GameBoard.ServerListState.NEED_UPDATE:
						UpdatePopup.Show();
						// This also stops the enclosing loop, so no more downloads run after the
						// update prompt.
						StopAllCoroutines();
						break;
				}
			}));

			// The time is taken after the download finishes, so the 10 seconds count from its
			// completion.
			lastRealTimeChecked = Time.realtimeSinceStartup;
		}
	}

	void RefreshServerLines()
	{
		List<RoomEntry> roomsOfGivenType = ServersHolder.GetRooms((SelectedTab as ServerTab).roomType);
		// Sort order is preferred cluster first, then room index ascending, then most players
		// online first; for example, with en preferred, a cluster-1 room comes before any
		// cluster-3 room whatever its index.
		roomsOfGivenType.Sort((r1, r2) => //Comparing 2 rooms...
		{
			int clusterCmp = sortedClusterOrder.IndexOf((int)r1.cluster).CompareTo(sortedClusterOrder.IndexOf((int)r2.cluster));
			if (clusterCmp != 0) //If they are on different clusters - we don't care about any other changes and return comparison diff.
				return clusterCmp;

			//They are on the same clusters!
			int indexCmp = r1.index.CompareTo(r2.index);
			if (indexCmp != 0) //If they are not equal - we also return and do not care about any other changes.
				return indexCmp;

			//Same clusters, same indexes...
			return r2.online.CompareTo(r1.online); //We count online descending
		});

		// The row count is matched to the room count before filling, because FillLinesInformation
		// refuses to fill when the counts differ.
		HideEmptyTabs();
		TrimExistingLines(roomsOfGivenType.Count);
		AddMissingLines(roomsOfGivenType.Count);
		FillLinesInformation(roomsOfGivenType);

		RefreshConnectedLine();
		RefreshSelectedLine();
	}

	void HideEmptyTabs()
	{
		foreach (Tab tab in tabs)
		{
			ServerTab st = (ServerTab)tab;
			// The none and Team tabs are never hidden here.
			if (st.roomType == RoomType.none || st.roomType == RoomType.Team)
				continue;
			st.gameObject.SetActive(ServersHolder.GetRoomsCount(st.roomType) > 0);
		}
	}

	void TrimExistingLines(int newListCount)
	{
		//Cut unneeded lines
		if (newListCount < roomLines.Count)
		{
			// Walks backwards so RemoveAt does not shift rows that are still to be visited.
			for (int i = roomLines.Count - 1; i >= newListCount; i--)
			{
				Spawner.Return(Spawner.Type.ServerLine, roomLines[i].gameObject);
				roomLines.RemoveAt(i);
			}
		}
	}

	void AddMissingLines(int newListCount)
	{
		//Add missing lines
		if (newListCount > roomLines.Count)
		{
			for (int i = roomLines.Count; i < newListCount; i++)
			{
				GameObject lineGO = Spawner.Spawn(Spawner.Type.ServerLine);
				lineGO.transform.SetParent(PageRoot.transform);
				// Pooled objects may keep an old transform, so position and scale are reset.
				lineGO.transform.localPosition = Vector3.zero;
				lineGO.transform.localScale = Vector3.one;
				roomLines.Add(lineGO.GetComponent<ServerLine>());
			}
		}
	}

	void FillLinesInformation(List<RoomEntry> roomsOfGivenType)
	{
		//Fill titles
		if (roomsOfGivenType.Count != roomLines.Count)
		{
			Debug.LogError("Rooms count not equals Lines count!");
			return;
		}
		for (int i = 0; i < roomsOfGivenType.Count; i++)
		{
			roomLines[i].Setup(roomsOfGivenType[i]);
		}
	}

	public void RefreshConnectedLine()
	{
		foreach (ServerLine line in roomLines)
		{
			line.RefreshConnected();
		}
	}

	public void RefreshSelectedLine()
	{
		bool found = false;
		foreach (ServerLine line in roomLines)
		{
			// A row matches only when room, server and cluster all agree; the frame moves to a
			// matching row and is hidden when no row matches.
			bool lineEqualsSelection = line.roomId == selectedRoomId
				&& line.serverId == selectedServerId
				&& line.Cluster == selectedCluster;
			if (lineEqualsSelection)
			{
				SelectFrame.gameObject.SetActive(true);
				found = true;
				SelectFrame.transform.position = line.transform.position;
			}
		}
		if (!found)
		{
			SelectFrame.gameObject.SetActive(false);
		}
	}

	public bool ClickPlay()
	{
		if (!IsReconnectNeeded())
			return false;

		SettingsManager.desiredCluster = selectedCluster;
		SettingsManager.desiredServer = selectedServerId;
		SettingsManager.desiredRoom = selectedRoomId;
		SettingsManager.desiredRoomType = selectedRoomType;
		return true;
	}

	/// <summary>
	/// Returns true only when there is an active selection that differs from the connected cluster,
	/// room or server; the room type is not compared.
	/// </summary>
	public bool IsReconnectNeeded()
	{
		//If selection is not done - no reconnect needed
		if (selectedRoomId == -1)
			return false;
		//if selection frame is not active - we don't have active selection - no reconnect needed
		if (!SelectFrame.gameObject.activeSelf)
			return false;
		//Selection is same as connected info - no reconnect needed.
		if (selectedCluster == ServersHolder.ConnectedCluster
		   && selectedRoomId == ServersHolder.ConnectedRoom
		   && selectedServerId == ServersHolder.ConnectedServer)
			return false;
		return true;
	}
}
