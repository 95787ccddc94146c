/*
 * Tab for a shop section whose label key comes from its Type, such as "@Shop_TabBoosts"; in the
 * editor OnValidate rebuilds the key before the base class updates selection and text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class ShopTab : Tab
{

    public enum ShopTabType
    {
        Skins,
        Smiles,
        Boosts,
        Coins
    }

    public ShopTabType Type;

    void Awake()
    {
        translationKey = "@Shop_Tab" + Type.ToString();
    }

    protected override void OnValidate()
    {
        if (!Application.isPlaying)
        {
            Awake();
            base.OnValidate();
        }
    }
}
