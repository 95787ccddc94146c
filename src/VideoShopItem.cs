/*
 * Shop entry that grants coins for watching a video ad. Refresh shows how many videos are left and
 * enables the button only while some remain. Click plays the ad and, only on success, sends the
 * coin request or schedules it for when the connection returns, then records analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoShopItem : ShopItem
{

    public Text leftText;

    public Text coinsRewardText;
    public int coinsReward;

    override public void Refresh()
    {


        if (leftText != null)
        {
            // The translation must contain placeholder 0 for the remaining count.
            leftText.text = string.Format(TranslationManager.GetTranslation("@Shop_VideoLeft"), GameBoard.accInfo.videosLeft.ToString());
        }

        if (GameBoard.accInfo.videosLeft > 0)
        {
            buyButton.interactable = true;
        }
        else
        {
            buyButton.interactable = false;
        }



    }

    public void Click()
    {
        VideoAdsManager.ShowAds(delegate(bool success)
        {
            if (success)
            {
                // The request is built once, so the same packet is either queued or sent.
                INetOutPacket pack = new RequestBuy(GoodType.CoinsVideo);

                if (!NetworkManager.Connected())
                {
                    Debug.Log("Not connected!!");
                    GameBoard.instance.ScheduleOnConnect(pack);
                }
                else
                {
                    NetworkManager.Instance.SendPacket(pack);
                }

                UnityEngine.Analytics.Analytics.Transaction("coins", 0.01m, "USD");
                // The event records the count minus one; with 3 videos left it sends "Left_2".
                UnityEngine.Analytics.Analytics.CustomEvent("buyCoinsVideo", new System.Collections.Generic.Dictionary<string, object>
                {
                    {"dailyLeftString", "Left_" + (GameBoard.accInfo.videosLeft - 1)},
                });
            }
        });
	}

    public override void OnValidate()
    {
        if (coinsRewardText != null)
        {
            // Sets only the label text, shown as "x" followed by the reward.
            coinsRewardText.text = "x" + coinsReward.ToString();
        }
    }
}
