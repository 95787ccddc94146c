/*
 * Runs the closing tutorial step that hands over to a real game. StartScene clears and frees the
 * tutorial board and shows the start panel, chat, battle object and finish panel. It also raises
 * the play button and finger to the top sorting order, with the finger pointing at the button. A
 * play click hides the hints, stops the tutorial and calls finishCallback with false. The
 * tutorialComplete setting and the controls are restored only when the board raises
 * TutorialStopHandler.
 */
using UnityEngine;

public class TutorialSceneFinish : ITutorialScene {
	public override void StartScene() {
		gameBoardTutorial.ClearScene();
		gameBoardTutorial.Free();
		GameStartPanel.Instance.gameObject.SetActive(true);
		GameStartPanel.Instance.HideBattleControls();
		ChatWindow.instance.gameObject.SetActive(true);
		TutorialLoader.Instance.battle.SetActive(true);
		TutorialFadePanel.ShowFinishPanel();
		Init();
		TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
	}

	void Init() {
		TutorialFadePanel.instance.InitPlayButton();
		TutorialFadePanel.instance.playButton.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
		TutorialFinger.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
		TutorialFinger.Instance.Friction(TutorialFadePanel.instance.playButton.GetComponent<RectTransform>(), TutorialFinger.Side.LEFT);
		TutorialFadePanel.instance.PlayButtonClickHandler += OnPlayButtonClick;
	}

	void OnPlayButtonClick() {
		GameBoardBase.EnableJoystickEvents(true);
		TutorialFinger.Instance.Hide();
		TutorialFadePanel.instance.DeinitPlayButton();
		TutorialFadePanel.Hide();
		// Subscribed before StopTutorial so the handler is in place if the stop event is raised
		// during that call.
		gameBoardTutorial.TutorialStopHandler += delegate {
			SettingsManager.tutorialComplete = true;
			RestoreControls();
			EnableControlsEvents();
		};
		gameBoardTutorial.StopTutorial();
		finishCallback.Invoke(false);
	}

	void OnTutorialSkipButton() {
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		TutorialFadePanel.instance.PlayButtonClickHandler -= OnPlayButtonClick;
		TutorialFinger.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
		TutorialFadePanel.instance.playButton.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
		TutorialFadePanel.instance.DeinitPlayButton();
		Skip();
	}
}
