/*
 * Displays one clan member row and handles removing a member with a two-press confirmation. The
 * first Delete press shakes the delete button for about 2.5 seconds and marks this row in the
 * static deleting field. A second press while the row is still marked sends the removal request
 * and returns the row to the spawner pool. Only one row is marked at a time, because pressing
 * another row's button stops the previous shake.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowEntry : MonoBehaviour
{
    [HideInInspector]
    public string nick = string.Empty;
    [HideInInspector]
    public int playerId = -1;

    public GameObject deleteButton;
    public Text nickText;
    public Text lastOnlineText;
    public Text levelText;
    public Image levelImage;
    public Image Crown;

    public static ClanWindowEntry deleting = null;

    private void Start()
    {
    }

    public void UpdateData(ClanEntry member)
    {
        playerId = member.playerId;
        nickText.text = member.nick;
        if(member.playerId == GameBoard.playerId){
            nickText.color = Config.MY_NICK_COLOR;
        }else if(member.online){
            nickText.color = Color.black;
        }else{
            nickText.color = Config.CLAN_OFFLINE_NICK;
        }
        levelImage.color = ColorUtils.GetPlayerLevelColor(member.level);
        levelText.text = member.level.ToString();
        // The delete button appears only when the viewer is the clan leader, and not on the
        // viewer's own row.
        deleteButton.SetActive(MyClanInfo.leaderId == GameBoard.playerId && GameBoard.playerId != member.playerId);
        Crown.gameObject.SetActive(member.isLeader);
        lastOnlineText.text = TimeUtils.ConvertSecondsToString(Mathf.Max(0, member.lastSeenOnline));
    }

    public void Delete()
    {
        // Unless the connection is authenticated, nothing happens, not even the shake.
        if(NetworkManager.Instance.NetworkState != NetworkManager.NetState.ServerAuthed){
            return;
        }
        if (deleting == this)
        {
            NetworkManager.Instance.SendPacket(new RequestRemoveClanMember(playerId));
            // The entry goes back to the spawner pool rather than being destroyed, so it may be
            // reused with new data; the shake is stopped and the button straightened first.
            Stop();
            Spawner.Return(Spawner.Type.ClanEntry, gameObject);
            deleting = null;
        }
        else
        {
            if (deleting != null)
            {
                // Stopping the other row also straightens its button. The deleting field is
                // overwritten when Shake starts.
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
        // Four swings of two 0.31-second waits each, about 2.48 seconds in all.
        for (int i = 0; i < 4; i++)
        {
            LightTween.RotateTo(deleteButton, LightTween.Hash("rotation", new Vector3(0, 0, -30), "time", .3f));
            yield return new WaitForSeconds(.31f);
            LightTween.RotateTo(deleteButton, LightTween.Hash("rotation", new Vector3(0, 0, 30), "time", .3f));
            yield return new WaitForSeconds(.31f);
        }
        deleteButton.transform.rotation = Quaternion.identity;
        // Once the shake ends without a second press the row is no longer marked, so the next
        // press starts over.
        deleting = null;
    }

    public enum EntryType
    {
        Leader,
        LeaderMe,
        SoClan
    }
}
