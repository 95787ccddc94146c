/*
 * Drives one shop entry for a timed boost, sold either for coins or, when premium, through a store
 * purchase. SetData stores the amount and percent used in the description and then calls Refresh.
 * Refresh rebuilds the translated text and shows either the time left on an active boost or a buy
 * button. The coin path sends a buy request from Click, and the premium path hands the purchase to
 * PurchaseManager from ClickWeek. In the editor, OnValidate writes the coin price and, outside
 * play mode, re-runs the translation.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostShopItem : ShopItem
{

    public BoostType boostType;
    public Text description;
    public GameObject infoButton;
    public Text timeText;
    /// <summary>
    /// Values placed into the Mass and Union descriptions; both stay zero until SetData is called.
    /// </summary>
    private int _amount;
    private int _percent;

    public override void Refresh()
    {
        RefreshTranslation();

        // Stays null unless the boost of this item's type is active, so a non-null value means the
        // boost is running and selects the timer view below.
        string infoEndTime = null;
        switch (boostType)
        {
            case BoostType.Mass:
                if (GameBoard.accInfo.isMassBoost())
                {
                    infoEndTime = TimeUtils.ConvertSecondsToString(GameBoard.accInfo.GetMassBoostSecondsLeft());
                }
                break;
            case BoostType.Union:
                if (GameBoard.accInfo.isUnionBoost())
                {
                    infoEndTime = TimeUtils.ConvertSecondsToString(GameBoard.accInfo.GetUnionBoostSecondsLeft());
                }
                break;
            case BoostType.ShowMass:
                if (GameBoard.accInfo.isShowMass())
                {
                    infoEndTime = TimeUtils.ConvertSecondsToString(GameBoard.accInfo.GetShowMassSecondsLeft());
                }
                break;
        }

        // Premium items show the store price string. In both branches an active boost replaces the
        // buy button with the info button and the remaining time.
        if (premium)
        {
            if (infoEndTime != null)
            {
                buyButton.gameObject.SetActive(false);
                infoButton.SetActive(true);
                timeText.text = infoEndTime;
            }
            else
            {
                buyButton.gameObject.SetActive(true);
                infoButton.SetActive(false);
                string price = PurchaseManager.GetBoostPrice(boostType);
                // A null store price leaves the previous price text in place.
                if (price != null)
                {
                    priceText.text = price;
                }
            }
        }
        else
        {
            if (infoEndTime != null)
            {
                infoButton.SetActive(true);
                timeText.text = infoEndTime;
                buyButton.gameObject.SetActive(false);
            }
            else
            {
                // Here price is the inherited coin cost field, not the store string from the
                // premium branch. With 90 coins and a price of 100, the button stays visible but
                // disabled.
                if (GameBoard.accInfo.coins < price)
                {
                    infoButton.SetActive(false);
                    buyButton.gameObject.SetActive(true);
                    buyButton.interactable = false;
                }
                else
                {
                    infoButton.SetActive(false);
                    buyButton.gameObject.SetActive(true);
                    buyButton.interactable = true;
                }
            }
        }
    }

    private void RefreshTranslation()
    {
        try {
            // The key is built from the enum name; for example, Mass with premium gives
            // "@Shop_MassBoostWeek".
            string key = "@Shop_" + boostType.ToString() + "Boost";
            if (premium)
            {
                key += "Week";
            }
            string text = TranslationManager.GetTranslation(key);
            // The translation is used as a format string: Mass fills placeholder 0 with the
            // amount, Union fills it with the percent, and ShowMass uses the text as is.
            switch (boostType)
            {
                case BoostType.Mass:
                    description.text = string.Format(text, _amount);
                    break;
                case BoostType.Union:
                    description.text = string.Format(text, _percent);
                    break;
                case BoostType.ShowMass:
                    description.text = text;
                    break;
            }
        } catch (System.Exception e)
        {
            // A missing key or a text that is not a valid format string is only logged, so Refresh
            // carries on with the buttons.
            Debug.LogError("Error: " + e.Message);
        }
    }

    public void Click()
    {
        // Refresh already disables the button when coins fall short; this check repeats the test
        // at click time, before the request and the analytics event are sent.
        if (GameBoard.accInfo.coins >= price)
        {
            NetworkManager.Instance.SendPacket(new RequestBuy(boostType));
            UnityEngine.Analytics.Analytics.CustomEvent("spendCoins", new System.Collections.Generic.Dictionary<string, object>
            {
                {"amount", price},
                {"good", boostType + "Boost"},
            });
        }
    }

    public void ClickWeek()
    {
        PurchaseManager.BuyBoost(boostType, delegate(int success)
        {
            if (success == 1)
            {
            }
        });
    }

    public override void OnValidate()
    {
        // Only coin items show the numeric price; premium items get their price string from
        // PurchaseManager in Refresh.
        if (!premium && priceText != null)
        {
            priceText.text = price.ToString();
        }

        // Outside play mode the description is rebuilt so the editor shows the translated text.
        if (!Application.isPlaying)
        {
            RefreshTranslation();
        }
    }

    /// <summary>
    /// Stores the description values and rebuilds the whole item, so callers need no separate
    /// Refresh.
    /// </summary>
    public void SetData(int amount, int percent)
    {
        _amount = amount;
        _percent = percent;

        Refresh();
    }

}
