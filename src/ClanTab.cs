using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClanTab : Tab
{

    public enum TabType
    {
        Clan,
        Ratings,
    }

    public TabType Type;

    void Awake()
    {
        translationKey = "@Clan_Tab" + Type.ToString();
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
