/*
 * A full-screen tutorial overlay that shows at most one of its instruction panels at a time. Each
 * static Show method hides every panel, activates one, and then activates the overlay itself; Hide
 * deactivates the whole overlay. Clicks on buttons and on the background are forwarded to public
 * Action fields that other code assigns, so this class holds no step logic of its own.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialFadePanel : MonoBehaviour, IPointerClickHandler
{
	public static TutorialFadePanel instance;
	public static TutorialFadePanel Instance { get { return instance; } }

	public Transform welcomePanel;
	public Transform joystickPanel;
	public Transform eatPanel;
	public Transform finishPanel;
	public Transform massPanel;
	public Transform virusSplitPanel;
	public Transform virusSplitWindowSwitch;
	public Transform virusSplitWindowEat;
	public Transform playerSplitPanel;
	public Transform playerSplitWindowSwitch;

	public Button playButton;
	public Button tutorialSkipButton;

	/// <summary>
	/// Every handler starts as an empty lambda, so a click before assignment does nothing and needs
	/// no null check.
	/// </summary>
	public Action ClickHandler = () => { };
	/// <summary>
	/// Raised when a click on the overlay is not taken by a child that handles clicks itself.
	/// </summary>
	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		ClickHandler();
	}
	public Action WelcomeNextButtonHandler = () => { };

	public Action TutorialSkipButtonHandler = () => { };

	public Action EatStartButtonHandler = () => { };

	public Action MassPanelOKButtonHandler = () => { };

	public Action PlayButtonClickHandler = () => { };

	public Action SplitVirusPanelOKButtonClickHandler = () => { };

	public Action SplitPlayerPanelOKButtonClickHandler = () => { };

	/// <summary>
	/// Centres the overlay, hides it and clears every panel, so it starts hidden whatever the scene
	/// left active.
	/// </summary>
	void Awake()
	{
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		gameObject.SetActive(false);
		HideAllPanels();
	}

	void Start()
	{
		// Only the play button is wired in code; the other button methods below are public and are
		// not wired here.
		playButton.onClick.AddListener(PlayButtonClick);
	}

	public void InitPlayButton()
	{
		TutorialHelper.InitOverlay(playButton.gameObject);
	}

	public void DeinitPlayButton()
	{
		TutorialHelper.DeinitOverlay(playButton.gameObject);
	}

	void PlayButtonClick()
	{
		PlayButtonClickHandler();
	}

	/// <summary>
	/// Each Show method calls this first, which keeps at most one panel visible.
	/// </summary>
	void HideAllPanels()
	{
		welcomePanel.gameObject.SetActive(false);
		joystickPanel.gameObject.SetActive(false);
		eatPanel.gameObject.SetActive(false);
		finishPanel.gameObject.SetActive(false);
		massPanel.gameObject.SetActive(false);
		virusSplitPanel.gameObject.SetActive(false);
		virusSplitWindowSwitch.gameObject.SetActive(false);
		virusSplitWindowEat.gameObject.SetActive(false);
		playerSplitPanel.gameObject.SetActive(false);
		playerSplitWindowSwitch.gameObject.SetActive(false);

	}

	public static void ShowEmpty()
	{
		instance.HideAllPanels();
		Show();
	}

	public static void ShowPlayerSplitPanel()
	{
		instance.HideAllPanels();
		instance.playerSplitPanel.gameObject.SetActive(true);
		Show();
	}

	public static void ShowPlayerSplitWindowSwitch()
	{
		instance.HideAllPanels();
		instance.playerSplitWindowSwitch.gameObject.SetActive(true);
		Show();
	}

	public static void ShowVirusSplitPanel()
	{
		instance.HideAllPanels();
		instance.virusSplitPanel.gameObject.SetActive(true);
		Show();
	}

	public static void ShowVirusWindowSwitch()
	{
		instance.HideAllPanels();
		instance.virusSplitWindowSwitch.gameObject.SetActive(true);
		Show();
	}

	public static void ShowVirusWindowEat()
	{
		instance.HideAllPanels();
		instance.virusSplitWindowEat.gameObject.SetActive(true);
		Show();
	}

	public static void ShowEatPanel()
	{
		instance.HideAllPanels();
		instance.eatPanel.gameObject.SetActive(true);
		Show();
	}

	public static void ShowMassPanel()
	{
		instance.HideAllPanels();
		instance.massPanel.gameObject.SetActive(true);
		Show();
	}

	public static void ShowFinishPanel()
	{
		instance.HideAllPanels();
		instance.finishPanel.gameObject.SetActive(true);
		Show();
	}

	public static void ShowWelcomePanel()
	{
		instance.HideAllPanels();
		instance.welcomePanel.gameObject.SetActive(true);
		Show();
	}

	public void OnWelcomeNextButton()
	{
		WelcomeNextButtonHandler();
	}

	public void OnTutorialSkipButton()
	{
		TutorialSkipButtonHandler();
	}

	public void OnEatStartButton()
	{
		EatStartButtonHandler();
	}

	public void OnMassPanelOKButton()
	{
		MassPanelOKButtonHandler();
	}

	public void OnSplitVirusPanelOKButton()
	{
		SplitVirusPanelOKButtonClickHandler();
	}

	public void OnSplitPlayerPanelOKButton()
	{
		SplitPlayerPanelOKButtonClickHandler();
	}

	public static void ShowJoystickPanel()
	{
		instance.HideAllPanels();
		instance.joystickPanel.gameObject.SetActive(true);
		Show();
	}

	/// <summary>
	/// Private, so the overlay is reached only through the Show methods, and each of them clears
	/// the panels first.
	/// </summary>
	static void Show()
	{
		instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.gameObject.SetActive(false);
	}
}
