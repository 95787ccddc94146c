/*
 * Base for one tutorial step. Setup must be called before StartScene, so the scene holds the
 * callback that reports its end and the shared tutorial board. Skip ends the whole tutorial early:
 * it undoes the overlay and control changes and lets the board stop. Only the board's stop handler
 * marks the tutorial complete, shows the battle object, reports false to the callback and restores
 * the player's control settings. The other helpers let subclasses raise the joystick above the
 * rest and put it back.
 */
using System;
using UnityEngine;

public abstract class ITutorialScene : MonoBehaviour
{
    /// <summary>
    /// An argument of true lets the tutorial go on to the next scene; false ends it.
    /// </summary>
    protected Action<bool> finishCallback;
    protected GameBoardTutorial gameBoardTutorial;

    public void Setup(Action<bool> finishCallback)
    {
        this.finishCallback = finishCallback;
        gameBoardTutorial = GameBoardTutorial.Instance;
    }

    public abstract void StartScene();

    protected void Skip()
    {
        StopAllCoroutines();
        TutorialFadePanel.Hide();
        TutorialFinger.Instance.Hide();
        // Both canvases go back to the default sorting order held by the tutorial board.
        TutorialFinger.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
        SplitButton.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
        EnableControlsEvents();
        gameBoardTutorial.EnableMoving = true;
        gameBoardTutorial.EnableTouchManagerDoubleClick = true;
        gameBoardTutorial.EnableHandleCameraByActor = true;
        // The handler is added before StopTutorial, so it is in place when the board signals the
        // stop.
        gameBoardTutorial.TutorialStopHandler += delegate
        {
            SettingsManager.tutorialComplete = true;
            TutorialLoader.Instance.battle.SetActive(true);
            finishCallback(false);
            RestoreControls();
        };
        gameBoardTutorial.StopTutorial();
        // The scene hides itself here, while the finish callback runs from the stop handler rather
        // than from this method.
        gameObject.SetActive(false);
    }

    protected void EnableControlsEvents()
    {
        SplitButton.Instance.EnableSwitchEvents(true);
        GameBoardBase.EnableSplitEvents(true);
        GameBoardBase.EnableShootEvents(true);
        GameBoardBase.EnableJoystickEvents(true);
        JoystickReset();
    }

    protected void JoystickReset() {
       Joystick.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.defSortingOrder;
	   Joystick.Reset(); 
    }

    protected void JoystickFront()
	{
        Joystick.Instance.GetComponent<Canvas>().sortingOrder = gameBoardTutorial.topSortingOrder;
	}

    /// <summary>
    /// Reapplies the saved control settings, the same ones that the settings toggles write.
    /// </summary>
    protected void RestoreControls() {
        SplitButton.SetControlV2(SettingsManager.controlsV2);
        FeedButton.SetControlV2(SettingsManager.controlsV2);
        Joystick.SetFloating(SettingsManager.floatingJoystick);
        bool handSwap = SettingsManager.controlSwap;
        Joystick.RefreshSwappedPosition (handSwap);
        SplitButton.RefreshSwappedPosition(handSwap);
        FeedButton.RefreshSwappedPosition(handSwap);
    }
}
