/*
 * Base shop entry with a buy button, a price label and a coin price. Refresh enables the button
 * only when the account has at least price coins, and OnValidate writes the price into the label
 * in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{

    public Button buyButton;
    public Text priceText;
    public int price;
    public bool premium;

    public virtual void Refresh()
    {

        if (GameBoard.accInfo.coins < price)
        {
            buyButton.interactable = false;
        }
        else
        {
            buyButton.interactable = true;
        }
    }

    public virtual void OnValidate()
    {
        if (priceText != null)
        {
            priceText.text = price.ToString();
        }
    }
}
