/*
 * Shows a slide-in prompt for an incoming friend or clan request and sends the player's answer to
 * the server. Each public Open overload fills in the text and the requester entry and records
 * which kind of request it is. The private Open then slides the panel in and schedules an
 * automatic Close after nine seconds. Accept and Decline close the panel and branch on the
 * recorded flags: chat-originated requests answer by requester or clan id and also notify the chat
 * window, while other friend requests answer by request id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FriendRequestPanel : MonoBehaviour
{
  public static FriendRequestPanel instance;

  public Text text;
  public LeaderBoardEntry entry;

  private bool opened;

  private int requestId;
  private int clanId;
  private bool isFromChat;
  private bool isClanRequest;
  private int requesterId;

  /// <summary>
  /// Off-screen anchored position the panel rests at while closed; Awake snaps it there and
  /// deactivates the object.
  /// </summary>
  private Vector3 closedPos = new Vector3(0, 64f, 0);

  void Awake()
  {
    instance = this;
    this.GetComponent<RectTransform>().anchoredPosition3D = closedPos;
    opened = false;
    this.gameObject.SetActive(false);
  }

  public void Close()
  {
    // Guards against a second tween when the timed Close fires after a manual one; the object is
    // deactivated only once the slide-out finishes.
    if (!opened)
      return;
    opened = false;
    LightTween.Stop(this.gameObject);
    Action callback = () =>
      {
        this.gameObject.SetActive(false);
      };
    LightTween.MoveTo(this.gameObject, LightTween.Hash("position", closedPos, "time", 0.4f, "easetype", LightTween.EaseType.easeInBack, "isrect", true,  "completeaction", callback));
  }

  public void Open(ClanInviteIn clanInviteIn)
  {
    isFromChat = true;
    isClanRequest = true;
    clanId = clanInviteIn.clanId;

    instance.text.text = TranslationManager.GetTranslation("@Clan_AddRequest");
    requesterId = clanInviteIn.userId;
    // Clan invites are answered by clanId, so requestId is set to -1 and not used.
    requestId = -1;
    if (clanInviteIn.clanId > 0 && !string.IsNullOrEmpty(clanInviteIn.clanTag))
    {
      // With a clan, the entry shows the tag in the request colour, a black bar, then the name;
      // e.g. tag ABC and name Bob give ABC|Bob.
      entry.text.text = string.Format("<color={0}>{1}</color><color=black>|</color>{2}", Config.CLAN_COLOR_REQUEST, clanInviteIn.clanTag, clanInviteIn.name);
    }
    else
    {
      entry.text.text = clanInviteIn.name;
    }
    entry.levelImage.color = ColorUtils.GetPlayerLevelColor(clanInviteIn.level);
    entry.levelText.text = clanInviteIn.level.ToString();
    Open();
  }

  public void Open(FriendRequestIn friendRequestIn)
  {
    isFromChat = true;
    isClanRequest = false;

    instance.text.text = TranslationManager.GetTranslation("@Friends_AddRequest");
    requesterId = friendRequestIn.userId;
    requestId = -1;

    if (friendRequestIn.clanId > 0 && !string.IsNullOrEmpty(friendRequestIn.clanTag))
    {
      entry.text.text = string.Format("<color={0}>{1}</color><color=black>|</color>{2}", Config.CLAN_COLOR_REQUEST, friendRequestIn.clanTag, friendRequestIn.name);
    }
    else
    {
      entry.text.text = friendRequestIn.name;
    }
    entry.levelImage.color = ColorUtils.GetPlayerLevelColor(friendRequestIn.level);
    entry.levelText.text = friendRequestIn.level.ToString();
    Open();
  }

  public void Open (int requestId, int requesterId, string name, int level)
  {
    isFromChat = false;
    isClanRequest = false;

    instance.text.text = TranslationManager.GetTranslation("@Friends_AddRequest");
    this.requesterId = requesterId;
    this.requestId = requestId;

    entry.text.text = name;
    entry.levelImage.color = ColorUtils.GetPlayerLevelColor(level);
    entry.levelText.text = level.ToString();
    Open();
  }

  private void Open ()
  {
    opened = true;
    if (!gameObject.activeSelf)
    {
      gameObject.SetActive(true);
    }
    LightTween.Stop(this.gameObject);
    LightTween.MoveTo(this.gameObject, LightTween.Hash("position", new Vector3(0f, 0f, 0f), "time", 0.4f, "easetype", LightTween.EaseType.easeOutBack, "isrect", true));
    // Cancelling first means reopening restarts the nine-second timeout, so an earlier timer
    // cannot close the new request early.
    CancelInvoke("Close");
    Invoke("Close", 9f);
  }

  public void Accept()
  {
    Close();
    if (isFromChat)
    {
      if (isClanRequest)
      {
        NetworkManager.Instance.SendPacket(new RequestClanInviteAnswer(clanId, true));
        ChatWindow.AnswerClan(requesterId, true);
      }
      else
      {
        // A request id of -1 together with requesterId identifies the friend request by user; the
        // non-chat path sends the stored request id instead.
        NetworkManager.Instance.SendPacket(new RequestAnswerFriend(-1, RequestAnswerFriend.ACCEPTED, requesterId));
        ChatWindow.AnswerFriend(requesterId, true);
      }
    }
    else
    {
      NetworkManager.Instance.SendPacket(new RequestAnswerFriend(requestId, RequestAnswerFriend.ACCEPTED));
    }
  }

  public void Decline()
  {
    Close();
    if (isFromChat)
    {
      if (isClanRequest)
      {
        NetworkManager.Instance.SendPacket(new RequestClanInviteAnswer(clanId, false));
        ChatWindow.AnswerClan(requesterId, false);
      }
      else
      {
        ChatWindow.AnswerFriend(requesterId, false);
        NetworkManager.Instance.SendPacket(new RequestAnswerFriend(-1, RequestAnswerFriend.DECLINED, requesterId));
      }
    }
    else
    {
      NetworkManager.Instance.SendPacket(new RequestAnswerFriend(requestId, RequestAnswerFriend.DECLINED));
    }
  }

  public bool IsOpened()
  {
    return opened;
  }
}
