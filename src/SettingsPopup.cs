/*
 * Settings window that marks the current language, shows one of two help panels depending on the
 * control scheme, and displays the player id, level and app version. Start publishes the instance
 * that the static HelpSwitch and SelectLanguage rely on, so neither may run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using events;

public class SettingsPopup : BasicWindow
{
	/// <summary>
	/// Static and filled by id in Start, so a second Start on a new instance replaces the entries.
	/// </summary>
	private static Dictionary <int, LanguageButton> _langs = new Dictionary<int, LanguageButton>();
    public Image langSelector;
    public GameObject restoreButton;
		
	public GameObject Help1;
	public GameObject Help2;

    public Text deviceId, accountLevel, appVersion;

    public GameObject googleButton;
    public GameObject amazonButton;

	public static SettingsPopup instance;

	private void Start()
	{
        // Opening the chat window hides this one.
        UIEventSystem.AddEventListener (UIEvent.WINDOW_SHOW, UIWindow.CHAT, (UIWindow win, object obj) => {
            HideWindow (false);
        });
		restoreButton.SetActive(false);
        amazonButton.SetActive(false);
		var languages = GetComponentsInChildren<LanguageButton>();
		foreach (var lang in languages)
		{
			_langs[lang.langId] = lang;
		}
		var id = TranslationManager.CurrentLanguageId();
		// Throws if the current language id has no matching LanguageButton child.
		langSelector.transform.position = _langs[id].transform.position;
		
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Set before HelpSwitch, which reads instance rather than this.
        instance = this;
		HelpSwitch();

		instance.appVersion.text = "App version: " + CurrentBundleVersion.version;
        // The window starts hidden once setup is done.
        HideWindow(true);
	}
	
	public static void HelpSwitch()
	{
		instance.Help1.SetActive(!SettingsManager.controlsV2);
		instance.Help2.SetActive(SettingsManager.controlsV2);
	}

	public static void SelectLanguage(int id)
	{
		TranslationManager.SetLanguageId(id);
		// The id must have a button registered in _langs; otherwise this lookup throws after the
		// language has already changed.
		instance.langSelector.transform.position = _langs[id].transform.position;
	}

    void OnEnable()
    {
        // Runs on every show, so the level shown reflects the latest account data.
        this.deviceId.text = GameBoard.playerId.ToString();
        this.accountLevel.text = string.Format(TranslationManager.GetTranslation("@Accounts_CurrentLevel"), GameBoard.accInfo.level);
    }
    
	public void Show()
	{        
		this.ShowWindow();
	}
	
	public void Close()
	{        
        this.HideWindow(false);
	}

	public void RestorePurchases()
	{
		PurchaseManager.Restore();
	}

    public void GoogleClick()
    {
        Application.OpenURL("market://details?id=net.example.game");
    }

    public void AmazonClick()
    {
        Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=net.example.game");
    }

    public void VKClick()
    {
        Application.OpenURL("https://vk.com/examplegame");
    }

    public void FBClick()
    {
        Application.OpenURL("https://www.facebook.com/ExampleGame");
    }
}
