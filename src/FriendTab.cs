/*
 * Tab for the friends window whose label key comes from its Type, for example
 * "@Friends_TabOnline"; in the editor OnValidate rebuilds the key before the base class redraws
 * the label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendTab : Tab
{

    public enum TabType
    {
        All,
        Online
    };

    public TabType Type;

    void Awake()
    {
        translationKey = "@Friends_Tab" + Type.ToString();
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
