/*
 * Shows one settings page at a time (Main, About or Account) and keeps the visible one in
 * activePage. Awake starts on the Main page. SelectTab hides the current page and shows the page
 * that matches the new tab's type.
 */
using UnityEngine;

public class SettingsTabManager : TabManager
{

    public GameObject MainPage;
    public GameObject AboutPage;
    public GameObject AccountPage;

    private GameObject activePage;

	protected override void Awake () {
		base.Awake ();
		activePage = MainPage;
		MainPage.SetActive (true);
		AboutPage.SetActive (false);
        AccountPage.SetActive(false);
	}

    public override void SelectTab(Tab tab)
    {
        base.SelectTab(tab);
        SettingsTab.SettingsTabType type = (tab as SettingsTab).Type;
        // The old page is hidden before the switch, so a type that matched no case would simply
        // show the previous page again.
        activePage.SetActive(false);
        switch (type)
        {
            case SettingsTab.SettingsTabType.About:
                activePage = AboutPage;
                break;
            case SettingsTab.SettingsTabType.Main:
                activePage = MainPage;
                break;
            case SettingsTab.SettingsTabType.Account:
                activePage = AccountPage;
                break;
        }
        activePage.SetActive(true);
    }
}
