/*
 * Shop entry that sells a coin pack through the store: Refresh shows the store price for its pack
 * type, Click starts the purchase, and the count label reads "x" followed by the amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsShopItem : ShopItem
{

    public Text coinsCountText;
    public int coins;
    public CoinsShopType type;

    public override void Refresh()
    {
        // The button stays clickable because this cost is paid in the store, not in coins.
        buyButton.interactable = true;
        string price = PurchaseManager.GetCoinsPrice(type);
        if (price != null)
        {
            priceText.text = price;
        }
    }

    public void Click()
    {
        PurchaseManager.BuyCoins(type, delegate (int success)
        {
            if (success == 1)
            {
            }
        });
    }

    override public void OnValidate()
    {
        // add (x) symbol before coins amount
        if (coinsCountText != null)
        {
            coinsCountText.text = "x" + coins.ToString();
        }
    }

    /// <summary>
    /// Updates both the field and the label at runtime, while OnValidate only writes the label in
    /// the editor.
    /// </summary>
    internal void SetAmount(int amount)
    {
        coins = amount;
        coinsCountText.text = "x" + coins.ToString();
    }
}
