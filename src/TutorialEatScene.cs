/*
 * Runs the tutorial step where the player's cell eats food. After the eat panel's start button,
 * the board is cleared, the player's cell is made, food is spawned around it and moving is
 * enabled. The step finishes when two flags are both set, in either order: the cell's mass
 * reaching 100, and 3.5 s passing after the first joystick move. The skip button unhooks all
 * handlers and calls Skip.
 */
using UnityEngine;

public class TutorialEatScene : ITutorialScene {
	private bool eatObjectMassFlag;
	private bool eatObjectTimeFlag;
	private bool joystickStartMoveFlag;

	public override void StartScene() {
		SplitButton.Instance.EnableSplitEvents(false);
		TutorialFadePanel.ShowEatPanel();
		TutorialFadePanel.instance.EatStartButtonHandler += OnEatStartButtonClick;
		TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
	}

	void OnEatStartButtonClick() {
		// Unhooked at once so a second click cannot rebuild the scene.
		TutorialFadePanel.instance.EatStartButtonHandler -= OnEatStartButtonClick;
		TutorialFadePanel.Hide();
		gameBoardTutorial.ClearScene();
		gameBoardTutorial.MakeMe(50, Vector3.zero);
		StartCoroutine(this.SpawnEat(() => { }));
		GameBoardBase.EnableJoystickEvents(true);
		gameBoardTutorial.EnableMoving = true;
		eatObjectMassFlag = false;
		eatObjectTimeFlag = false;
		ObjectEater.Instance.EatObjectHandler += OnEatObject;
		joystickStartMoveFlag = false;
		gameBoardTutorial.JoystickMoveHandler += OnJoystickMove;
	}

	void OnJoystickMove() {
		if (!joystickStartMoveFlag) {
			joystickStartMoveFlag = true;
			StartCoroutine(WaitEatTimeout());
			gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		}
	}

	System.Collections.IEnumerator WaitEatTimeout() {
		yield return new WaitForSeconds(3.5f);
		eatObjectTimeFlag = true;
		CheckEatFinish();
	}

	void OnEatObject(CellController cell, Food food) {
		gameBoardTutorial.Me.RefreshRadius();
		int massInt = (int) gameBoardTutorial.Me.Mass;
		// The flag stops every later meal above 100 from calling CheckEatFinish again, which would
		// invoke finishCallback a second time.
		if (massInt >= 100 && !eatObjectMassFlag) {
			eatObjectMassFlag = true;
			CheckEatFinish();
		}
	}

	void CheckEatFinish() {
		if (eatObjectMassFlag && eatObjectTimeFlag) {
			ObjectEater.Instance.EatObjectHandler -= OnEatObject;
			TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
			GameBoardBase.EnableJoystickEvents(false);
			Joystick.Reset();
			finishCallback.Invoke(true);
		}
	}

	System.Collections.IEnumerator SpawnEat(System.Action callback) {
		gameBoardTutorial.Me.RefreshRadius();
		int packCount = 10;
		int count = 10;
		// This makes 10 batches of 10 items, 0.1 s apart, so 100 items over about a second. Each
		// item lies at a random angle, 2.5 max radii plus up to 80 units from the current mass
		// centre, so it appears outside the cell.
		for (int j = 0; j < packCount; j++) {
			for (int i = 0; i < count; i++) {
				Vector2 center = gameBoardTutorial.Me.MassCenter().ToVector2();
				Vector2 vec = Vector2Extension.Rotate(new Vector2(0, 1), UnityEngine.Random.value * 360f);
				gameBoardTutorial.MakeFood(center + vec * (gameBoardTutorial.Me.MaxRadius * 2.5f + UnityEngine.Random.value * 80f));
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	void OnTutorialSkipButton() {
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		TutorialFadePanel.instance.EatStartButtonHandler -= OnEatStartButtonClick;
		ObjectEater.Instance.EatObjectHandler -= OnEatObject;
		gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		Skip();
	}
}
