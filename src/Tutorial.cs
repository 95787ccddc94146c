/*
 * Runs the tutorial scenes in a fixed order, one at a time, from Update. Start builds the list,
 * prepares analytics with the last index counting as completion, hides the skip button on a first
 * run and adds overlays to the joystick and split button, which the finish handler removes. Update
 * starts a scene whenever nextSceneIndex differs from curSceneIndex. The callback given to each
 * scene reports its time and advances the index, and it ends the tutorial when the scene passes
 * false or no scenes are left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public static Tutorial Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Set in Awake; the last instance to run Awake is the one returned.
    /// </summary>
    private static Tutorial instance;

    private List<ITutorialScene> scenes = new List<ITutorialScene>();

    /// <summary>
    /// Each handler starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public Action SceneStartHandler = delegate { };
    public Action SceneFinishHandler = delegate { };
    public Action TutorialFinishHandler = delegate { };

    public TutorialWelcomeScene welcomeScene;
    public TutorialJoystickMoveScene joystickMoveScene;
    public TutorialMassScene massScene;
    public TutorialSceneFinish finishScene;
    public TutorialEatScene eatScene;
    public TutorialSplitVirusScene splitVirusScene;
    public TutorialSplitPlayerScene splitPlayerScene;

    private TutorialAnalytics tutorialAnalytics;

    /// <summary>
    /// Both start equal at -1, so nothing runs until Start sets the next index to 0.
    /// </summary>
    private int curSceneIndex = -1;
    private int nextSceneIndex = -1;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        nextSceneIndex = 0;

        scenes.Clear();

        scenes.Add(welcomeScene);
        scenes.Add(joystickMoveScene);
        scenes.Add(eatScene);
        scenes.Add(massScene);
        scenes.Add(splitVirusScene);
        scenes.Add(splitPlayerScene);
        scenes.Add(finishScene);

        // Analytics
        tutorialAnalytics = new TutorialAnalytics();
        // The index of the last step is the one that counts as completion.
        tutorialAnalytics.PrepareAnalytics(scenes.Count - 1);

        if (SettingsManager.tutorialFirstStart)
        {
            TutorialFadePanel.Instance.tutorialSkipButton.gameObject.SetActive(false);
        }

        // Clears the first-start flag once the first scene finishes, so a later run no longer
        // hides the skip button.
        SceneFinishHandler += delegate
        {
            if (SettingsManager.tutorialFirstStart)
            {
                SettingsManager.tutorialFirstStart = false;
            }
        };

        TutorialHelper.InitOverlay(Joystick.Instance.gameObject);
        TutorialHelper.InitOverlay(SplitButton.Instance.gameObject);

        TutorialFinishHandler += delegate
        {
            TutorialHelper.DeinitOverlay(Joystick.Instance.gameObject);
            TutorialHelper.DeinitOverlay(SplitButton.Instance.gameObject);
        };
    }

    void Update()
    {
        if (nextSceneIndex != curSceneIndex)
        {
            // curSceneIndex is updated first, so each index starts its scene only once, however
            // many frames pass.
            curSceneIndex = nextSceneIndex;
            // Past the last scene nothing starts, because the finish callback has already ended
            // the tutorial.
            if (nextSceneIndex < scenes.Count)
            {
                ITutorialScene scene = scenes[nextSceneIndex];
                // Captured per scene so the callback can time it; a scene started at 12.0 s and
                // finished at 20.5 s reports 8.5.
                float startSceneTime = Time.time;
                scene.Setup(delegate (bool next) {
                    SceneFinishHandler();
                    float diff = Time.time - startSceneTime;
                    // curSceneIndex still holds this scene's index here, because the next scene
                    // only takes the index on a later Update.
                    tutorialAnalytics.SceneAnalytics(curSceneIndex, diff);
                    nextSceneIndex++;
                    // A false from Skip ends the tutorial even with scenes left; after the last
                    // scene the index equals the count, which ends it too.
                    if (!next || nextSceneIndex >= scenes.Count)
                    {
                        TutorialFinishHandler();
                        gameObject.SetActive(false);
                    }
                });
                scene.StartScene();
                SceneStartHandler();
            }
        }
    }
}
