/*
 * Base for a group of tabs under TabsRoot. Awake collects every tab, including inactive ones,
 * links each back to this manager and selects only DefaultTab. SelectTab deselects the current tab
 * before selecting the new one, and subclasses extend it to switch pages. Each time the manager is
 * enabled, it re-runs Awake on the active tabs so their keys are rebuilt, then retranslates them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabManager : MonoBehaviour
{

    public GameObject TabsRoot;
    public Tab DefaultTab;

    [HideInInspector]
    public Tab SelectedTab;

    protected List<Tab> tabs = new List<Tab>();

    protected virtual void Awake()
    {
        // DefaultTab must be set, because SelectTab calls Select on SelectedTab.
        SelectedTab = DefaultTab;
        var allTabs = TabsRoot.GetComponentsInChildren<Tab>(true);
        foreach (Tab tab in allTabs)
        {
            tab.SetTabManager(this);
            tabs.Add(tab);
            tab.Select(tab == DefaultTab);
        }
    }

    public void RefreshTranslation()
    {
        foreach (Tab t in tabs)
        {
            if (!t.gameObject.activeSelf)
            {
                // Update on activation.
                continue;
            }
            // Re-running Awake rebuilds the key from the tab's type before Translate reads it.
            t.SendMessage("Awake");
            t.Translate();
        }
    }

    public virtual void SelectTab(Tab tab)
    {
        SelectedTab.Select(false);
        SelectedTab = tab;
        tab.Select(true);
    }

    public void DeselectAllTabs()
    {
        foreach (Tab tab in tabs)
        {
            tab.Select(false);
        }
    }

	void OnEnable() {
		RefreshTranslation ();
	}

}
