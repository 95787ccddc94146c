/*
 * Fills the friends list for the selected tab, either all friends or only those online, by
 * spawning one entry per friend.
 */
using UnityEngine;

public class FriendsTabManager : TabManager {
	
	public GameObject contents;
	public FriendWindowEntry entryPrefab;
    private FriendTab.TabType lastTabType = FriendTab.TabType.All;

    public override void SelectTab(Tab tab)
    {
		base.SelectTab (tab);
        lastTabType = (tab as FriendTab).Type;
        // Every selection rebuilds the list from scratch.
        Refresh ();
    }

    public void Refresh()
    {
		
        bool onlineOnly = lastTabType == FriendTab.TabType.Online;

        // The entries currently shown are handed back to the spawner before the friends are listed
        // again.
        foreach (var entry in GetComponentsInChildren<FriendWindowEntry>(false))
        {
            Spawner.Return(Spawner.Type.FriendEntry, entry.gameObject);
        }

        foreach (var friend in FriendsHolder.friends.Values)
        {
            if(onlineOnly && !friend.online) {
                continue;
            }
            GameObject gO = Spawner.Spawn(Spawner.Type.FriendEntry);
            // Scale and position are reset so that an object handed out again does not keep an old
            // scale or position.
            gO.transform.localScale = Vector3.one;
            gO.transform.localPosition = Vector3.zero;
            gO.GetComponent<FriendWindowEntry>().UpdateData(friend);
        }
    }
}
