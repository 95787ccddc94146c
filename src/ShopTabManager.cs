/*
 * Shows one shop page at a time (Skins, Smiles, Boosts or Coins) and keeps the visible one in
 * activePage. Awake opens the Skins page and hides the rest. SelectTab hides the current page and
 * shows the one that matches the chosen tab's type.
 */
using UnityEngine;

public class ShopTabManager : TabManager
{

    public GameObject SkinsPage;
    public GameObject SmilesPage;
    public GameObject BoostsPage;
    public GameObject CoinsPage;

    private GameObject activePage;

    protected override void Awake()
    {
        base.Awake();
        activePage = SkinsPage;
        SkinsPage.SetActive(true);
        SmilesPage.SetActive(false);
        BoostsPage.SetActive(false);
        CoinsPage.SetActive(false);
    }

    public override void SelectTab(Tab tab)
    {
        base.SelectTab(tab);
        // Tabs handled here must be ShopTab instances, because the result of the cast is
        // dereferenced.
        ShopTab.ShopTabType type = (tab as ShopTab).Type;
        // If the type matched no case, the same page would be shown again.
        activePage.SetActive(false);
        switch (type)
        {
            case ShopTab.ShopTabType.Skins:
                activePage = SkinsPage;
                break;
            case ShopTab.ShopTabType.Smiles:
                activePage = SmilesPage;
                break;
            case ShopTab.ShopTabType.Boosts:
                activePage = BoostsPage;
                break;
            case ShopTab.ShopTabType.Coins:
                activePage = CoinsPage;
                break;
        }
        activePage.SetActive(true);
    }
}
