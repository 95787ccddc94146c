/*
 * Shows the welcome panel and waits for its next button or the skip button. Next hides the panel
 * and reports the scene finished with true; skip calls Skip. Whichever comes first removes both
 * handlers, so the other cannot fire later.
 */
using UnityEngine;

public class TutorialWelcomeScene : ITutorialScene {

    public TutorialWelcomeScene() {
    }

    public override void StartScene() {
        TutorialFadePanel.ShowWelcomePanel();
        TutorialFadePanel.instance.WelcomeNextButtonHandler += OnWelcomeNextButton;
        TutorialFadePanel.instance.TutorialSkipButtonHandler += OnTutorialSkipButton;
    }

    private void OnWelcomeNextButton() {
        TutorialFadePanel.instance.WelcomeNextButtonHandler -= OnWelcomeNextButton;
        TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;

        TutorialFadePanel.Hide();
        finishCallback( true);
    }

    private void OnTutorialSkipButton() {
        TutorialFadePanel.instance.WelcomeNextButtonHandler -= OnWelcomeNextButton;
        TutorialFadePanel.instance.TutorialSkipButtonHandler -= OnTutorialSkipButton;
        Skip();
    }
}
