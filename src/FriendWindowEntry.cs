/*
 * Displays one friend row and handles three actions: deleting the friend, jumping to the friend's
 * room and editing the friend's tag. Delete uses a two-press confirmation. The first press shakes
 * the button and marks this row in the static deleting field, and a second press within about 2.5
 * seconds sends the removal and destroys the row. The static editing field tracks the one row
 * whose tag input is open. Opening another row first finishes the previous edit, which sends that
 * row's tag to the server.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FriendWindowEntry : MonoBehaviour
{
    [HideInInspector]
    public string nick = string.Empty;
    [HideInInspector]
    public int playerId = -1;

    public static FriendWindowEntry deleting;
    public GameObject deleteButton;
    public Text tagText;
    public Text nickText;
    public Text serverText;
    public Text lastOnlineText;
    public Image flag;
    public Text levelText;
    public Image levelImage;
    public InputField tagInput;


    private int serverId;
    private int roomType;
    private int roomId;
    /// <summary>
    /// Defaults to eu until data for an online friend sets it. Offline updates leave it as it was.
    /// </summary>
    ClusterType cluster = ClusterType.eu;
    public static FriendWindowEntry editing = null;

    private void Start()
    {
    }

    public void UpdateData(FriendEntry fe)
    {
        // For offline friends the flag is hidden and the server label and room are cleared, so a
        // reused row neither shows nor joins the room of the friend it showed before.
        if (!fe.online)
        {
            flag.gameObject.SetActive(false);
            serverText.text = string.Empty;
            roomId = 0;
        }
        else
        {
            flag.gameObject.SetActive(true);
            cluster = fe.GetCluster();
            flag.sprite = FlagCache.GetFlagWithBorder(cluster);
            serverId = fe.serverId;
            roomId = fe.roomId;
            roomType = fe.roomType;
            // The label is the server id, a colon and the room's index from ServersHolder. For
            // example, server 3 with room index 2 gives "3:2".
            serverText.text = serverId + ":" + ServersHolder.GetRoomIndex(cluster, serverId, roomId);
        }
        playerId = fe.friendId;
        tagText.text = fe.tag;
        nickText.text = fe.lastName;
        levelImage.color = ColorUtils.GetPlayerLevelColor(fe.level);
        levelText.text = fe.level.ToString();
        lastOnlineText.text = TimeUtils.ConvertSecondsToString(Mathf.Max(0, fe.lastSeenOnline));
    }

    public void Delete()
    {
        if(NetworkManager.Instance.NetworkState != NetworkManager.NetState.ServerAuthed){
            return;
        }
        if (deleting == this)
        {
            NetworkManager.Instance.SendPacket(new RequestRemoveFriend(playerId));
            Destroy(gameObject);
            deleting = null;
        }
        else
        {
            if (deleting != null)
            {
                deleting.Stop();
            }
            StartCoroutine(Shake());
        }
    }

    public void Stop()
    {
        LightTween.Stop(deleteButton);
        StopAllCoroutines();
        deleteButton.transform.rotation = Quaternion.identity;
    }

    private IEnumerator Shake()
    {
        deleting = this;
        for (int i = 0; i < 4; i++)
        {
            LightTween.RotateTo(deleteButton, LightTween.Hash("rotation", new Vector3(0, 0, -30), "time", .3f));
            yield return new WaitForSeconds(.31f);
            LightTween.RotateTo(deleteButton, LightTween.Hash("rotation", new Vector3(0, 0, 30), "time", .3f));
            yield return new WaitForSeconds(.31f);
        }
        deleteButton.transform.rotation = Quaternion.identity;
        deleting = null;
    }

    public void ServerClick()
    {
        // Clicking the room the client is already in does nothing.
        if(ServersHolder.ConnectedCluster == cluster
            && ServersHolder.ConnectedServer == serverId
            && ServersHolder.ConnectedRoom == roomId)
        {
            return;
        }
        // roomId is 0 after an offline update, so no switch is attempted then.
        if (roomId > 0)
        {
            // The target values are written before Disconnect is called, so they are already in
            // place while it runs.
            SettingsManager.desiredCluster = cluster;
            SettingsManager.desiredServer = serverId;
            SettingsManager.desiredRoom = roomId;
            SettingsManager.desiredRoomType = (RoomType) roomType;
            GameStartPanel.fastReconnect = true;
            NetworkManager.Instance.Disconnect();
        }
    }

    public void OnTagClick()
    {
        // Finishing the previous row's edit first keeps a single tag input open at a time.
        if (editing != null)
        {
            editing.FinishEdit();
        }
        editing = this;
        editing.Edit();
    }

    public void Edit()
    {
        tagText.gameObject.SetActive(false);
        tagInput.gameObject.SetActive(true);
        tagInput.text = tagText.text;
    }

    /// <summary>
    /// Every finish sends the tag to the server, even when the text is unchanged.
    /// </summary>
    public void FinishEdit()
    {
        tagText.gameObject.SetActive(true);
        tagInput.gameObject.SetActive(false);
        tagText.text = tagInput.text;
        NetworkManager.Instance.SendPacket(new RequestEditFriend(playerId, tagText.text));
    }

    public enum EntryType
    {
        Normal,
        Me,
        Friend
    }

}
