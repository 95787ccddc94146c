/*
 * Runs the joystick-movement step of the tutorial. StartScene shows the joystick panel, points the
 * finger at the joystick, creates the player's cell and waits. The first joystick move hides the
 * hints and starts a 2 s timer. After that, joystick input and moving are switched off and the
 * step reports finish. The skip button unhooks both handlers and calls Skip.
 */
using UnityEngine;

public class TutorialJoystickMoveScene : ITutorialScene {
	private bool joystickStartMoveFlag;

	public override void StartScene() {
		SplitButton.Instance.EnableSplitEvents(false);
		TutorialFadePanel.ShowJoystickPanel();
		JoystickFront();
		JoystickFront();
		TutorialFinger.Instance.Friction(Joystick.Instance.GetComponent<RectTransform>(), TutorialFinger.Side.UP);
		joystickStartMoveFlag = false;
		gameBoardTutorial.JoystickMoveHandler += OnJoystickMove;
		gameBoardTutorial.MakeMe(50, Vector3.zero);
		TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
	}

	void OnJoystickMove() {
		// The guard keeps further move events during the 2 s wait from starting more timers.
		if (!joystickStartMoveFlag) {
			joystickStartMoveFlag = true;
			StartCoroutine(DoJoystickMoveTimer());
			JoystickReset();
			TutorialFadePanel.Hide();
			TutorialFinger.Instance.Hide();
		}
	}

	System.Collections.IEnumerator DoJoystickMoveTimer() {
		yield return new WaitForSeconds(2f);
		GameBoardBase.EnableJoystickEvents(false);
		gameBoardTutorial.EnableMoving = false;
		Joystick.Reset();
		gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		finishCallback.Invoke(true);
	}

	void OnTutorialSkipButton() {
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		Skip();
	}
}
