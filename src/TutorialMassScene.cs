/*
 * Runs the tutorial step where the player's cell eats mass shot by another cell. After the mass
 * panel's OK, both cells are moved to the overlay layer and eleven volleys are shot. The shooter
 * is then destroyed and joystick input comes back. The first joystick move restores the layers and
 * starts a 3 s timer. The step finishes once that timer has run and the player's mass has passed
 * 150, in either order. While actor camera handling is off, Update moves the camera over all cells
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialMassScene : ITutorialScene {
	private BacteriaActor otherBacteria;
	private bool eatMassTimeoutFlag;
	private bool eatMassValueFlag;
	private LayerChanger layerSave = new LayerChanger();

	void Awake() {
		// Kept inactive until StartScene, so Update does not run before the board is set up.
		base.gameObject.SetActive(false);
	}

	public override void StartScene() {
		SplitButton.Instance.EnableSplitEvents(false);
		gameBoardTutorial.EnableMoving = false;
		gameBoardTutorial.ClearScene();
		gameBoardTutorial.MakeMe(80, Vector3.zero);
		otherBacteria = gameBoardTutorial.MakeActor(500, new Vector2(60f, 5f), gameBoardTutorial.actorDefaultSkin);
		TutorialFadePanel.instance.MassPanelOKButtonHandler += OnMassPanelOKButtonClick;
		TutorialFadePanel.ShowMassPanel();
		base.gameObject.SetActive(true);
		TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
	}

	void OnMassPanelOKButtonClick() {
		GameBoardBase.EnableJoystickEvents(false);
		gameBoardTutorial.EnableMoving = false;
		gameBoardTutorial.EnableTouchManagerDoubleClick = false;
		gameBoardTutorial.EnableHandleCameraByActor = false;
		TutorialFadePanel.instance.MassPanelOKButtonHandler -= OnMassPanelOKButtonClick;
		TutorialFadePanel.Hide();
		TutorialFadePanel.ShowEmpty();
		// layerSave records the old layers, so RestoreLayerRecursively can put them back on the
		// first joystick move or on skip.
		layerSave.SetLayerRecursively(otherBacteria, gameBoardTutorial.overlayLayerId);
		layerSave.SetLayerRecursively(gameBoardTutorial.Me, gameBoardTutorial.overlayLayerId);
		StartCoroutine(SpawnMass());
	}

	System.Collections.IEnumerator SpawnMass() {
		for (int i = 0; i <= 10; i++) {
			// Each volley aims left of the shooter's centre, turned by a random -30 to +30
			// degrees. Waits are 0.1 to 0.3 s, so the eleven volleys (i from 0 to 10) take about
			// 1.1 to 3.3 s.
			List<MassController> res = gameBoardTutorial.ShootMass(otherBacteria, otherBacteria.MassCenter() + Vector3Extension.Rotate(new Vector3(-1, 0), -30f + UnityEngine.Random.value * 60.0f));
			layerSave.SetLayerRecursively<MassController>(res, gameBoardTutorial.overlayLayerId);
			yield return new WaitForSeconds(0.1f + UnityEngine.Random.value * 0.2f);
		}
		gameBoardTutorial.EnableHandleCameraByActor = true;
		TutorialFadePanel.ShowEmpty();
		yield return new WaitForSeconds(0.8f);
		gameBoardTutorial.DestroyActor(otherBacteria);
		otherBacteria = null;
		JoystickFront();
		gameBoardTutorial.JoystickMoveHandler += OnJoystickMove;
		GameBoardBase.EnableJoystickEvents(true);
		gameBoardTutorial.EnableMoving = true;
		eatMassTimeoutFlag = false;
		eatMassValueFlag = false;
		gameBoardTutorial.EatMassHandler += OnEatMass;
	}

	void OnJoystickMove() {
		gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		TutorialFadePanel.Hide();
		layerSave.RestoreLayerRecursively();
		StartCoroutine(WaitEatMassTimeout());
	}

	System.Collections.IEnumerator WaitEatMassTimeout() {
		yield return new WaitForSeconds(3f);
		eatMassTimeoutFlag = true;
		CheckEatMassFinish();
	}

	void OnEatMass(PlayerController cell) {
		cell.ShowMass(true);
		// The check is strictly above 150. The handler is removed once it is met, so later meals
		// cannot finish the step again.
		if (cell.Mass > 150 && !eatMassValueFlag) {
			eatMassValueFlag = true;
			gameBoardTutorial.EatMassHandler -= OnEatMass;
			CheckEatMassFinish();
		}
	}

	void CheckEatMassFinish() {
		if (eatMassValueFlag && eatMassTimeoutFlag) {
			JoystickReset();
			TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
			GameBoardBase.EnableJoystickEvents(false);
			base.gameObject.SetActive(false);
			finishCallback.Invoke(true);
		}
	}

	void Update() {
		if (!gameBoardTutorial.EnableHandleCameraByActor) {
			GameBoardBase.Instance.HandleCameraByActor(gameBoardTutorial.GetAllCellControllers());
		}
	}

	void OnTutorialSkipButton() {
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
		gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
		gameBoardTutorial.EatMassHandler -= OnEatMass;
		TutorialFadePanel.instance.MassPanelOKButtonHandler -= OnMassPanelOKButtonClick;
		layerSave.RestoreLayerRecursively();
		Skip();
	}
}
