/*
 * Shop window that owns every ShopItem beneath it, including inactive ones, and pushes server-sent
 * prices and amounts into them. Refresh runs on Awake and on each enable, while RefreshCoins
 * refreshes only while the window is visible. Two tabs switch between the smile and boost lists.
 */
using UnityEngine;
using UnityEngine.UI;
using events;

public class ShopPopup : BasicWindow {

    ShopItem[] shopItems;

    public static ShopPopup instance;
	
    public Image smilesImage, boostsImage;

    public GameObject smilesScroll;
    public GameObject boostsScroll;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
        // Passing true includes inactive items, so the lists of both tabs are found while one of
        // them is hidden.
        shopItems = GetComponentsInChildren<ShopItem>(true);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Refresh();

        UIEventSystem.AddEventListener(UIEvent.WINDOW_SHOW, UIWindow.CHAT, (UIWindow win, object obj) =>
        {
            HideWindow(false);
        });
        HideWindow(true);
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        foreach (var item in shopItems)
        {
            item.Refresh();
        }
    }
    
    public static void RefreshCoins()
    {
        // A hidden shop is left alone; OnEnable refreshes it when it is shown.
        if (!instance.isHidden)
        {
            instance.Refresh();
        }
    }

    public void RefreshGoodInfo(GoodType goodType, int goodId, int price, int time, int amount, int percent)
	{
		foreach (var item in shopItems)
		{
			switch (goodType)
			{
			case GoodType.CoinsVideo:
					// Only good id 0 maps to the video reward item.
					if (item is VideoShopItem && (goodId == 0))
					{
						(item as VideoShopItem).coinsRewardText.text = "x" + amount;
					}
					break;
			case GoodType.Boost:
				if (item is BoostShopItem && ((int)(item as BoostShopItem).boostType == goodId))
				{
					// Premium boosts keep their own price, but amount and percent still apply.
					if (!item.premium)
					{
						item.price = price;
						(item as BoostShopItem).priceText.text = price.ToString();
					}
					(item as BoostShopItem).SetData(amount, percent);
				}
				break;
			// Skin goods change no shop item here.
			case GoodType.Skin:
				break;
			case GoodType.Smile:
				// Smile goods are matched to items by their skin field cast to int.
				if (item is SkinShopItem && ((int)(item as SkinShopItem).skin == goodId))
				{
					item.price = price;
					(item as SkinShopItem).priceText.text = price.ToString();
					(item as SkinShopItem).countText.text = "x" + amount.ToString();
				}
				break;
			case GoodType.Coins:
				if (item is CoinsShopItem && (int)(item as CoinsShopItem).type == goodId)
				{
					(item as CoinsShopItem).SetAmount(amount);
				}
				break;
			}
		}
	}

    public void SelectBoosts()
    {
        // The inactive tab is dimmed with a translucent grey and the active one returns to white.
        smilesImage.color = new Color32(58, 58, 58, 138);
        boostsImage.color = Color.white;

        smilesScroll.SetActive(false);
        boostsScroll.SetActive(true);
    }

    public void SelectSmiles()
    {
        boostsImage.color = new Color32(58, 58, 58, 138);
        smilesImage.color = Color.white;

        smilesScroll.SetActive(true);
        boostsScroll.SetActive(false);
    }
}
