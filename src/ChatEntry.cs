/*
 * Shows one received chat message as a row, with the nick (prefixed by a clan tag when there is
 * one), the text, a level badge and a relative age label. Setup stores an absolute send time, and
 * a repeating timer rewrites the age label every 20 seconds from that time. Messages with user id
 * -1 are drawn greyed, with no level badge and no clickable nick.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntry : MonoBehaviour
{

    public UnityEngine.UI.Image levelBack;
    public UnityEngine.UI.Text levelText;
    public Text nick;
    public Text text;
    public Text ago;
    public GameObject button;
    private long time;
    private Color originalNickColor;

    private ChatMessageIn message;
    private int level;

    void Awake()
    {
        InvokeRepeating("RefreshTime", 20f, 20f);
        // Kept so Setup can restore it when a row last set up for a user id of -1 is set up again.
        originalNickColor = nick.color;
    }

    public void Setup(ChatMessageIn chatMessage)
    {
        message = chatMessage;
        // Turns the relative age into an absolute time in seconds. For example, now 1000 with
        // secondsAgo 30 stores 970, and RefreshTime subtracts that from the current time.
        time = TimeUtils.GetGMTInSec() - chatMessage.secondsAgo;
        level = chatMessage.level;
        if (chatMessage.clanId > 0 && !string.IsNullOrEmpty(chatMessage.clanTag))
            nick.text = string.Format("<color={0}>{1}</color><color=black>|</color>{2}", Config.CLAN_COLOR_CHAT, chatMessage.clanTag, message.name);
        else
            nick.text = message.name;
        text.text = chatMessage.message;
        ago.text = TimeUtils.ConvertSecondsToString(chatMessage.secondsAgo) + " ago";
        levelBack.color = ColorUtils.GetPlayerLevelColor(level);
        levelText.text = level.ToString();
        if (chatMessage.userId == -1)
        {
            levelBack.gameObject.SetActive(false);
            nick.color = new Color(0.5f, 0.5f, 0.5f, 1);
            button.SetActive(false);
        }
        else
        {
            levelBack.gameObject.SetActive(true);
            nick.color = originalNickColor;
            // The nick button is hidden on the viewer's own messages, so NickClicked does nothing
            // there.
            button.SetActive(GameBoard.playerId != chatMessage.userId);
        }
    }

    public void NickClicked()
    {
        if (!button.gameObject.activeSelf)
        {
            return;
        }
        ChatWindow.PopupClicked(message.userId, message.name, text.text, level, message.clanId, message.clanTag);
    }

    private void RefreshTime()
    {
        var seconds = (int)(TimeUtils.GetGMTInSec() - time);
        ago.text = TimeUtils.ConvertSecondsToString(seconds) + " ago";
    }

    void Update()
    {
    }
}
