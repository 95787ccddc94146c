/*
 * Collapsible leaderboard strip that fills a fixed set of entry rows from a sorted player list and
 * lets a selected entry be sent a friend request. UpdateInfo records in players which player each
 * row shows, rewrites just the rows whose player changed, and keeps the local player on the last
 * row when ranked below it. Open and Close slide the strip between y 0 and y 186.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour {
	
	public LeaderBoardEntry[] nicks;
	public RectTransform friendAddButton;
	public Button closeButton;
	/// <summary>
	/// Player now shown by each row, the same length as nicks; null for an empty row.
	/// </summary>
	private Player[] players;
	/// <summary>
	/// Last rank index of the local player, so a change of rank forces their row to redraw.
	/// </summary>
	private static int myPlayerPos;
	public Sprite OpenSprite, CloseSprite;
	
	private static LeaderboardPanel instance = null;
	
	/// <summary>
	/// Starts true so that the Close in Start applies the collapsed sprite and position.
	/// </summary>
	private bool opened = true;
	
	private void Start () {
		instance = this;
		Clear();
		Close ();
	}
	
	public static void Enable() {
		instance.gameObject.SetActive(true);
	}
	
	public static void Disable() {
		instance.gameObject.SetActive(false);
	}
	
	public static void Clear() {
		instance.players = new Player[instance.nicks.Length];
		foreach (LeaderBoardEntry entry in instance.nicks) {
			entry.Reset (instance.friendAddButton);
		}
		instance.friendAddButton.gameObject.SetActive(false);
	}

	public static void UpdateInfo(List<Player> sorted) {
		bool playerVisible = !GameBoard.isPlaying; // If spectator we don't see ourself
		int j = 0, i = 0;
		foreach (LeaderBoardEntry entry in instance.nicks) {
			Player ply = sorted.Count > j ? sorted[j] : null;
			if (ply != null && ply.isMe) {
				playerVisible = true;
			}
			// On the last row, if the local player has not appeared yet, j skips ahead to them, so
			// with 10 rows and the player 15th the last row shows them as 15. If they are not in
			// the list, j stops at the final player.
			if (!playerVisible && i == instance.players.Length - 1) {
				while (j < sorted.Count - 1) {
					j ++;
					ply = sorted[j];
					if (ply.isMe) {
						playerVisible = true;
						break;
					}
				}
			}
			// The local player's row is redrawn when their rank has moved even if the same player
			// is cached; any other row is skipped when its player is unchanged.
			if (ply != null && ply.isMe && myPlayerPos != j) {}
			else if (instance.players[i] == ply) {
				j ++;
				i ++;
				continue;
			}

			if (ply != null && ply.isMe) {
				myPlayerPos = j; 
				// The local player's row gets a rank number and every other row gets -1.
				entry.UpdateData(ply, j + 1);
			} else entry.UpdateData(ply, -1);

			instance.players[i] = ply;
			
			i++;
			j ++;
		}
	}
	
	public void ButtonClick() {
		if (opened) {
			Close ();
		} else {
			Open ();
		}
	}
	
	public void Close() {
		opened = false;
		closeButton.image.sprite = OpenSprite;
		LightTween.MoveTo(gameObject, LightTween.Hash ("position", new Vector3(0, 186, 0), "time", 0.4f, 
		                                               "easetype", LightTween.EaseType.easeInBack, "isrect", true));
	}
	
	public void Open() {
		opened = true;
		closeButton.image.sprite = CloseSprite;
		LightTween.MoveTo(gameObject, LightTween.Hash ("position", new Vector3(0, 0, 0), "time", 0.4f,
		                                               "easetype", LightTween.EaseType.easeOutBack, "isrect", true));
	}
	
	public void OnClickAddFriend() {
		if (LeaderBoardEntry.selected != null) {
			RequestFriendPopup.Show(LeaderBoardEntry.selected);
			LeaderBoardEntry.selected.Deselect(true);
		}
	}
}
