/*
 * Displays one leaderboard row and lets the user pick another player to befriend. Clicking a row
 * whose player is neither the viewer nor a friend makes it the single selected row. The shared
 * plus button moves to the row's marker, the row grows to 110%, and the row deselects itself after
 * three seconds. Because selection is held in a static field, selecting another row hands the plus
 * button over without hiding it, while an animated deselect shrinks and hides the button.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class LeaderBoardEntry : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector]
    public string nick = string.Empty;
    [HideInInspector]
    public int playerId = -1;

    public int place = 1;
    private const string template = "{0}. {1}";
    public GameObject buttonMarker;
    public Text text;
    public Text levelText;
    public Image levelImage;
    private RectTransform plusButton;

    public void Reset(RectTransform plusButton)
    {
        playerId = -1;
        nick = string.Empty;
        text.color = Config.NORMAL_NICK_COLOR;
        text.text = string.Format(template, place, string.Empty);
        levelImage.gameObject.SetActive(false);
        this.plusButton = plusButton;
    }

    public void UpdateData(Player player, int overridePos = -1)
    {
        // A selected row that loses its player or gets a different one is deselected first, so the
        // plus button never stays beside the wrong player.
        if (selected == this && (player == null || player.id != playerId))
        {
            Deselect(true);
        }
        if (player == null)
        {
            playerId = -1;
            nick = string.Empty;
            // overridePos replaces the row's own place only when it is positive. For example,
            // place 5 with overridePos 12 shows "12. ".
            text.text = string.Format(template, overridePos > 0 ? overridePos : place, string.Empty);
            levelImage.gameObject.SetActive(false);
        }
        else
        {
            if (!levelImage.gameObject.activeSelf)
            {
                levelImage.gameObject.SetActive(true);
            }
            playerId = player.id;
            nick = player.LeaderName;
            text.text = string.Format(template, overridePos > 0 ? overridePos : place, nick);
            levelImage.color = ColorUtils.GetPlayerLevelColor(player.level);
            levelText.text = player.level.ToString();
        }
        if (player != null && player.isMe)
        {
            text.color = Config.MY_NICK_COLOR;
        }
        else if(player!=null && FriendsHolder.IsFriend(player.id)){
            text.color = Config.FRIEND_NICK_COLOR;
        } else{
            text.color = Config.NORMAL_NICK_COLOR;
        }
    }

    public static LeaderBoardEntry selected = null;
    public void OnPointerClick(PointerEventData pointer)
    {
        // Rows with no player have playerId -1 and ignore clicks. A repeated click on the selected
        // row is ignored too.
        if(playerId <= 0 || selected == this)
        {
            return;
        }
        if (FriendsHolder.IsFriend(playerId) || GameBoard.playerId == playerId)
        {
            return;
        }
        LightTween.Stop(plusButton.gameObject);
        plusButton.transform.position = buttonMarker.transform.position;
        // When another row is already selected the button is visible, so only that row is shrunk
        // back. Otherwise the button pops in from zero scale after a short delay.
        if (selected != null)
        {
            selected.Deselect(false);
        }
        else
        {
            plusButton.transform.localScale = Vector3.zero;
            plusButton.gameObject.SetActive(true);
            LightTween.ScaleTo(plusButton.gameObject, LightTween.Hash("scale", Vector3.one, "time", .2f, "delay", .2f, "easetype", LightTween.EaseType.easeOutBack));
        }
        selected = this;
        LightTween.ScaleTo(gameObject, LightTween.Hash("scale", Vector3.one*1.1f, "time", .2f, "delay", .1f, "easetype", LightTween.EaseType.easeOutBack));
        // Deselect cancels this timer through CancelInvoke.
        Invoke("DeselectSelf", 3f);
    }

    public void DeselectSelf()
    {
        if (selected == this)
            Deselect(true);
    }

    /// <summary>
    /// Cancels the pending auto-deselect and shrinks the row back. With animateButton the plus
    /// button scales to zero and is hidden once that finishes.
    /// </summary>
    public void Deselect(bool animateButton)
    {
        LightTween.Stop(gameObject);
        CancelInvoke();
        LightTween.ScaleTo(gameObject, LightTween.Hash("scale", Vector3.one, "time", .2f, "easetype", LightTween.EaseType.easeInBack));
        if (animateButton)
        {
            Action hideButton = () =>
            {
                plusButton.gameObject.SetActive(false);
            };
            LightTween.ScaleTo(plusButton.gameObject, LightTween.Hash("scale", Vector3.zero, "time", .2f, "easetype", LightTween.EaseType.easeInBack, "completeaction", hideButton));
        }
        selected = null;
    }

    public enum EntryType
    {
        Normal,
        Me,
        Friend
    }

}
