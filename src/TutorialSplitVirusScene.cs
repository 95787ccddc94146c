/*
 * Runs a tutorial step in which the player shoots mass at a virus until the other actor's cell
 * collides with it, and then moves and eats. Each stage subscribes a handler, and that handler
 * unsubscribes itself before arming the next stage: panel OK, split-button switch, aimed shots,
 * collision, a click or joystick move, then an eat plus a timer. The skip button removes every
 * handler at any stage and restores saved layers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class TutorialSplitVirusScene : ITutorialScene {

    private LayerChanger layerSave = new LayerChanger();
    private BacteriaActor otherBacteria;
    private VirusController virus;
    /// <summary>
    /// Both eat flags must be set to finish: one 3 s after the first joystick move, the other when
    /// an eat leaves the eater above 200 mass.
    /// </summary>
    private bool eatMassTimeoutFlag = false;
    private bool eatMassValueFlag = false;

    /// <summary>
    /// Set by whichever comes first after the collision, a fade-panel click or a joystick move.
    /// </summary>
    private bool eatModeClickTimeoutFlag = false;
    private bool eatModeJoystickMoveFlag = false;

    private int shootMassCount = 0;

    public TutorialSplitVirusScene() {
    }

    private void Awake() {
        gameObject.SetActive( false);
    }

    public override void StartScene() { 
        gameBoardTutorial.ClearScene();
        gameBoardTutorial.EnableMoving = false;
        gameBoardTutorial.EnableVirusBlow = true;

        // The player is at the origin and the other actor at (50, 0), so the virus at (22, 0) lies
        // on the x-axis between them.
        gameBoardTutorial.MakeMe( 190, Vector3.zero);
        virus = gameBoardTutorial.MakeVirus(100, new Vector2(22f, 0));
        otherBacteria = gameBoardTutorial.MakeActor(300, new Vector2(50f, 0), gameBoardTutorial.actorDefaultSkin);

        TutorialFadePanel.ShowVirusSplitPanel();
        TutorialFadePanel.Instance.SplitVirusPanelOKButtonClickHandler += OnSplitVirusPanelOKButton;

        SplitButton.Instance.SetSplitMode();
        // While this is false, Update moves the camera itself over all the cells.
        gameBoardTutorial.EnableHandleCameraByActor = false;
        gameObject.SetActive(true);

        TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
    }

    // called from FadePanel
    private void OnSplitVirusPanelOKButton() {
        TutorialFadePanel.Instance.SplitVirusPanelOKButtonClickHandler -= OnSplitVirusPanelOKButton;

        GameBoardBase.EnableJoystickEvents( false);
        SplitButton.Instance.EnableSwitchEvents(true);
        SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;

        TutorialFinger.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
        TutorialFinger.Instance.Friction(SplitButton.Instance.GetComponent<RectTransform>(), TutorialFinger.Side.UP);

        TutorialFadePanel.ShowVirusWindowSwitch();
        SplitButton.Instance.ModeSwitchHandler += OnSplitButton;
    }

    private void OnSplitButton() {
        SplitButton.Instance.ModeSwitchHandler -= OnSplitButton;

        SplitButton.Instance.EnableSwitchEvents( false);
        SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;

        TutorialFinger.Instance.Hide();
        TutorialFadePanel.Hide();

        shootMassCount = 0;
        gameBoardTutorial.EnableTouchManagerDoubleClick = false;
        gameBoardTutorial.PlayerVirusCollisionHandler += OnPlayerVirusCollision;

        // Splitting is turned off and shooting turned on, and shots go through
        // OnTouchManagerDoubleClick instead of the board's double-click.
        GameBoardBase.EnableSplitEvents( false);
        GameBoardBase.EnableShootEvents( true);
        GameBoardBase.AddShootClickHandler(OnTouchManagerDoubleClick);
    }

    /// <summary>
    /// Only clicks aimed within 12 degrees of the virus, as seen from the player's mass center,
    /// fire. A click straight at the virus gives an angle of 0 and shoots; a click 30 degrees off
    /// shows a warning instead.
    /// </summary>
    private void OnTouchManagerDoubleClick(Vector2 _worldPoint) {
        Vector2 myP = gameBoardTutorial.Me.MassCenter().ToVector2();
        Vector2 clickP = _worldPoint - myP;
        clickP.Normalize();

        Vector2 virusP = virus.transform.position.ToVector2() - myP;
        virusP.Normalize();

        float angle = Vector2.Angle(clickP, virusP);
        if( angle < 12) {
            shootMassCount++;
            // The counter keeps rising past 4, so every aimed click after the fourth is ignored.
            if( shootMassCount <= 4) {
                gameBoardTutorial.OnShoot(_worldPoint);
            }
        }
        else {
            TutorialClickWarning.Instance.Show( GameBoardBase.GetCursorWorldPosition());
        }
    }

    private void OnPlayerVirusCollision(PlayerController playerCell, VirusController virusCell) {
        // Only a collision involving one of the other actor's cells ends the shooting stage;
        // collisions by any other cell are ignored.
        if ( otherBacteria.Parts.Contains( playerCell)) {
            gameBoardTutorial.PlayerVirusCollisionHandler -= OnPlayerVirusCollision;

            gameBoardTutorial.EnableTouchManagerDoubleClick = false;
            GameBoardBase.RemoveShootClickHandler(OnTouchManagerDoubleClick);

            layerSave.SetLayerRecursively(otherBacteria, gameBoardTutorial.overlayLayerId);
            Joystick.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;

            StartCoroutine( WaitClickTimeout());

            GameBoardBase.EnableJoystickEvents( true);
            gameBoardTutorial.EnableMoving = true;
            gameBoardTutorial.JoystickMoveHandler += OnWaitJoystickMove;
            gameBoardTutorial.EnableVirusBlow = false;
            TutorialFadePanel.ShowVirusWindowEat();
        }
    }

    /// <summary>
    /// Panel clicks are accepted only after 1.2 s, and only if the joystick has not moved by then.
    /// </summary>
    private IEnumerator WaitClickTimeout() {
        yield return new WaitForSeconds(1.2f);
        if( !eatModeJoystickMoveFlag) {
            TutorialFadePanel.Instance.ClickHandler += OnEatModeTouchManagerClick;
        }
    }

    private void OnEatModeTouchManagerClick() {
        // Each of the two triggers removes both handlers, so only the first to fire reaches
        // ProccessEat.
        TutorialFadePanel.Instance.ClickHandler -= OnEatModeTouchManagerClick;
        gameBoardTutorial.JoystickMoveHandler -= OnWaitJoystickMove;

        if ( !eatModeClickTimeoutFlag) {
            eatModeClickTimeoutFlag = true;
            CheckEatModeClickOrMove();
        }
    }

    private void OnWaitJoystickMove() {
        TutorialFadePanel.Instance.ClickHandler -= OnEatModeTouchManagerClick;
        gameBoardTutorial.JoystickMoveHandler -= OnWaitJoystickMove;
        
        if ( !eatModeJoystickMoveFlag) {
            eatModeJoystickMoveFlag = true;
            CheckEatModeClickOrMove();
        }
    }

    private void CheckEatModeClickOrMove() {
        if ( eatModeClickTimeoutFlag || eatModeJoystickMoveFlag) {
            ProccessEat();
        }
    }

    private void ProccessEat() {
        TutorialFadePanel.Hide();
        layerSave.RestoreLayerRecursively();

        gameBoardTutorial.EatPlayerHandler += OnEatPlayer;
        gameBoardTutorial.JoystickMoveHandler += OnJoystickMove;
    }

    private void OnJoystickMove() {
        gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
        StartCoroutine( WaitEatMassTimeout());
    }

    /// <summary>
    /// Shows each eater's mass. The first eat that leaves the eater above 200 sets the flag: a mass
    /// of 210 sets it, 200 does not.
    /// </summary>
    private void OnEatPlayer(PlayerController cell, PlayerController food) {
        cell.ShowMass( true);

        if ( cell.Mass > 200 && !eatMassValueFlag) {
            eatMassValueFlag = true;
            gameBoardTutorial.EatPlayerHandler -= OnEatPlayer;
            CheckEatMassFinish();
        }
    }

    private IEnumerator WaitEatMassTimeout() {
        yield return new WaitForSeconds(3f);
        eatMassTimeoutFlag = true;
        CheckEatMassFinish();
    }

    /// <summary>
    /// Both the timer and the eat handler call this, so teardown runs only when the second of the
    /// two conditions arrives.
    /// </summary>
    private void CheckEatMassFinish() {
        if ( eatMassValueFlag && eatMassTimeoutFlag) {
            TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
            GameBoardBase.EnableJoystickEvents(false);
            Joystick.Reset();
            // Deactivating this object also stops Update from steering the camera.
            gameObject.SetActive(false);
            SplitButton.Instance.EnableSplitEvents(false);

            Joystick.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
            SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;

            gameBoardTutorial.EnableHandleCameraByActor = true;
            finishCallback( true);
        }
    }

    private void Update() {
        if ( !gameBoardTutorial.EnableHandleCameraByActor) {
            GameBoardBase.Instance.HandleCameraByActor( gameBoardTutorial.GetAllCellControllers());
        }
    }

    private void OnTutorialSkipButton() {
		// Removing a C# event handler that is not subscribed does nothing, so this cleanup works
		// at any stage.
		TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
        TutorialFadePanel.Instance.SplitVirusPanelOKButtonClickHandler -= OnSplitVirusPanelOKButton;
        SplitButton.Instance.ModeSwitchHandler -= OnSplitButton;
        TutorialFadePanel.Instance.ClickHandler -= OnEatModeTouchManagerClick;
        gameBoardTutorial.JoystickMoveHandler -= OnWaitJoystickMove;
        GameBoardBase.RemoveShootClickHandler(OnTouchManagerDoubleClick);
        gameBoardTutorial.PlayerVirusCollisionHandler -= OnPlayerVirusCollision;
        gameBoardTutorial.EatPlayerHandler -= OnEatPlayer;
        gameBoardTutorial.JoystickMoveHandler -= OnJoystickMove;
        layerSave.RestoreLayerRecursively();
        Skip();
    }
}
