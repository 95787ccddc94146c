/*
 * Switches the clan window between the clan page and the ratings page, and shows a loading page
 * while clan data is requested. Selecting a tab records its type and activates the matching page.
 * When the account has a clan, the clan page stays hidden until a ClanInfoPacket arrives through
 * the hook registered in Awake. activePage is the page that the next switch hides.
 */
using UnityEngine;
using System;

public class ClanTabManager : TabManager
{

    public ClanWindowEntry entryPrefab;

    /// <summary>
    /// Remembered so that re-enabling the window and late packets act only for the tab that is
    /// still selected.
    /// </summary>
    private ClanTab.TabType lastTabType = ClanTab.TabType.Clan;
    public GameObject ClanPage;
    public GameObject RatingsPage;

    public GameObject LoadingPage;

    private GameObject activePage;

    protected override void Awake()
    {
        base.Awake();

        // Set before Start runs its first switch, so that switch has a page to hide.
        activePage = ClanPage;

        NetworkManager.Instance.AddPacketHook(typeof(ClanInfoPacket), OnReceiveClanInfo);
    }

    void Start()
    {
        ActivateClanTab();
    }

    void OnEnable()
    {
        if (lastTabType == ClanTab.TabType.Clan)
        {
            ActivateClanTab();
        }
    }

    public override void SelectTab(Tab tab)
    {
        base.SelectTab(tab);
        // Tabs handled here must be ClanTab instances, because the result of the cast is
        // dereferenced.
        lastTabType = (tab as ClanTab).Type;
        switch ((tab as ClanTab).Type)
        {
            case ClanTab.TabType.Clan:
            ActivateClanTab();
            break;
            case ClanTab.TabType.Ratings:
            ActivateRatingsTab();
            break;
        }
    }

    void ActivateClanTab()
    {
        activePage.SetActive(false);
        activePage = ClanPage;
        // With a clan, the page stays hidden behind the loading page until the response arrives.
        if (GameBoard.accInfo.haveClan)
        {
            LoadingPage.SetActive(true);
            NetworkManager.Instance.SendPacket(new RequestClan(GameBoard.clanId));
        } else {
            LoadingPage.SetActive(false);
            activePage.SetActive(true);
        }
    }

    void ActivateRatingsTab()
    {
        activePage.SetActive(false);
        activePage = RatingsPage;
        activePage.SetActive(true);
        LoadingPage.SetActive(false);
    }

    public void OnReceiveClanInfo(Packet pack)
    {
        if (activePage == null)
        {
            return;
        }
        // A response that arrives after the user has switched to ratings leaves the ratings page
        // as it is.
        if (lastTabType == ClanTab.TabType.Clan)
        {
            LoadingPage.SetActive(false);
            activePage.SetActive(true);
        }
    }

    public void RatingsPacket()
    {
        if (activePage == null)
        {
            return;
        }
        // Mirrors OnReceiveClanInfo for the ratings tab.
        if (lastTabType == ClanTab.TabType.Ratings)
        {
            LoadingPage.SetActive(false);
            activePage.SetActive(true);
        }
    }

}
