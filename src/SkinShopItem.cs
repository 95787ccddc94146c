/*
 * Shop entry for a mass skin bought with coins. Refresh applies the base coin check and also
 * disables the button once the account owns the configured limit of this skin. Update redraws the
 * owned count only when it changes, and Click sends a buy request and an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShopItem : ShopItem
{

    public MassSkin skin;
    public Text countText;
    public Text currentCountText;

    // dont need to store, yet. can be set in scene directly
    public int count = 10;

    /// <summary>
    /// Starts at -1, so the first Update writes the label for any count of zero or more.
    /// </summary>
    private int currentCount = -1;

    public override void Refresh()
    {
        base.Refresh();
        if (GameBoard.accInfo.GetSmileCount(skin) >= Config.MASS_SKIN_LIMIT)
        {
            buyButton.interactable = false;
        }
    }

    /// <summary>
    /// Overrides the base method with nothing, so the price label is not written in the editor.
    /// </summary>
    public override void OnValidate()
    {
        
    }

    public void Click()
    {
        if (GameBoard.accInfo.coins >= price)
        {
            NetworkManager.Instance.SendPacket(new RequestBuy(skin));
            UnityEngine.Analytics.Analytics.CustomEvent("spendCoins", new System.Collections.Generic.Dictionary<string, object>
            {
                {"amount", price},
                {"good", "massSkin_" + skin.ToString()},
            });
        }
    }

    private void Update()
    {
        int curCount = GameBoard.accInfo.GetSmileCount(skin);
        if (currentCount != curCount)
        {
            currentCount = curCount;
            currentCountText.text = curCount.ToString();
        }
    }
}
