/*
 * Runs the tutorial step where the player splits to eat a smaller cell. The player's cell is made
 * with 300 and faces an actor made with 100 at (20, 0). After the panel's OK, the finger points at
 * the split button, and its mode switch enables split clicks. A split click counts only when aimed
 * within 10 degrees of the victim; otherwise a warning marker flashes. Once the victim is eaten, a
 * 1.2 s wait restores input and sorting orders and reports finish. While actor camera handling is
 * off, Update moves the camera itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialSplitPlayerScene : ITutorialScene {
	private BacteriaActor otherBacteria;
	private bool eatMassTimeoutFlag;
	private bool eatMassValueFlag;
	private bool eatModeClickTimeoutFlag;
	private bool eatModeJoystickMoveFlag;
	private LayerChanger layerSave = new LayerChanger();

	void Awake() {
		base.gameObject.SetActive(false);
	}

	public override void StartScene() {
		gameBoardTutorial.ClearScene();
		GameBoardBase.EnableJoystickEvents(false);
		gameBoardTutorial.EnableMoving = false;
		Joystick.Reset();
		gameBoardTutorial.MakeMe(300, Vector3.zero);
		otherBacteria = gameBoardTutorial.MakeActor(100, new Vector2(20f, 0f), gameBoardTutorial.actorDefaultSkin);
		TutorialFadePanel.ShowPlayerSplitPanel();
		TutorialFadePanel.Instance.SplitPlayerPanelOKButtonClickHandler += OnSplitPlayerPanelOKButton;
		SplitButton.Instance.EnableSplitEvents(false);
		SplitButton.Instance.SetMassShootMode();
		gameBoardTutorial.EnableHandleCameraByActor = false;
		base.gameObject.SetActive(true);
		TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
	}

	void OnSplitPlayerPanelOKButton() {
		TutorialFadePanel.Instance.SplitPlayerPanelOKButtonClickHandler -= OnSplitPlayerPanelOKButton;
		GameBoardBase.EnableJoystickEvents(false);
		gameBoardTutorial.EnableMoving = false;
		SplitButton.Instance.EnableSwitchEvents(true);
		// The button and finger are raised to topSortingOrder so they draw above the panel. The
		// button is set back to defSortingOrder once the switch is made.
		SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
		TutorialFinger.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
		TutorialFinger.Instance.Friction(SplitButton.Instance.GetComponent<RectTransform>(), TutorialFinger.Side.UP);
		TutorialFadePanel.ShowPlayerSplitWindowSwitch();
		SplitButton.Instance.ModeSwitchHandler += OnSplitButton;
	}

	void OnSplitButton() {
		SplitButton.Instance.ModeSwitchHandler -= OnSplitButton;
		SplitButton.Instance.EnableSwitchEvents(false);
		// Shoot events are off and split events on, so the player's click can only request a
		// split.
		GameBoardBase.EnableShootEvents(false);
		GameBoardBase.EnableSplitEvents(true);
		SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
		TutorialFinger.Instance.Hide();
		TutorialFadePanel.Hide();
		gameBoardTutorial.EnableTouchManagerDoubleClick = false;
		// Clicks are routed to OnTouchManagerDoubleClick, which checks the aim before splitting.
		GameBoardBase.AddSplitClickHandler(OnTouchManagerDoubleClick);
		gameBoardTutorial.EatPlayerHandler += OnEatPlayerCollision;
	}

	void OnTouchManagerDoubleClick(Vector2 _worldPoint) {
		Vector2 meCenter = gameBoardTutorial.Me.MassCenter().ToVector2();
		Vector2 vecWorldPoint = _worldPoint - meCenter;
		vecWorldPoint.Normalize();
		Vector2 vecVictim = otherBacteria.MassCenter().ToVector2() - meCenter;
		vecVictim.Normalize();
		// Both directions are unit vectors from the player's mass centre, and Vector2.Angle
		// returns 0 to 180 degrees. A click 5 degrees off the line to the victim splits, while one
		// 15 degrees off shows the warning. The handler is removed only on a hit, so a miss lets
		// the player try again.
		float angle = Vector2.Angle(vecWorldPoint, vecVictim);
		if (angle < 10f) {
			GameBoardBase.RemoveSplitClickHandler(OnTouchManagerDoubleClick);
			gameBoardTutorial.OnSplit(_worldPoint);
		} else {
			TutorialClickWarning.Instance.Show(GameBoardBase.GetCursorWorldPosition());
		}
	}

	void OnEatPlayerCollision(PlayerController playerCell, PlayerController eatCell) {
		gameBoardTutorial.EatPlayerHandler -= OnEatPlayerCollision;
		gameBoardTutorial.EnableHandleCameraByActor = true;
		// Controls and sorting orders are restored only after the 1.2 s wait in WaitTimeout.
		StartCoroutine(WaitTimeout());
	}

	System.Collections.IEnumerator WaitTimeout() {
		yield return new WaitForSeconds(1.2f);
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		Joystick.Reset();
		base.gameObject.SetActive(false);
		GameBoardBase.EnableJoystickEvents(true);
		GameBoardBase.EnableShootEvents(true);
		GameBoardBase.EnableSplitEvents(true);
		SplitButton.Instance.EnableSplitEvents(true);
		Joystick.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
		SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
		finishCallback.Invoke(true);
	}

	void Update() {
		if (!gameBoardTutorial.EnableHandleCameraByActor) {
			GameBoardBase.Instance.HandleCameraByActor(gameBoardTutorial.GetAllCellControllers());
		}
	}

	void OnTutorialSkipButton() {
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		GameBoardBase.RemoveSplitClickHandler(OnTouchManagerDoubleClick);
		TutorialFadePanel.Instance.SplitPlayerPanelOKButtonClickHandler -= OnSplitPlayerPanelOKButton;
		SplitButton.Instance.ModeSwitchHandler -= OnSplitButton;
		gameBoardTutorial.EatPlayerHandler -= OnEatPlayerCollision;
		layerSave.RestoreLayerRecursively();
		Skip();
	}
}
