/*
 * Tracks tutorial progress in PlayerPrefs and reports it through Unity Analytics custom events.
 * PrepareAnalytics arms a one-shot report by storing 0 in the send flag. Each SceneAnalytics call
 * then sends a timing event and stores the scene index and the running total. A later
 * TrySendAnalytics sends one summary from the stored values and sets the flag back to 1.
 */
using UnityEngine.Analytics;
using UnityEngine;
using System.Collections.Generic;

public class TutorialAnalytics {
	private float totalTime;
	private static string TUTORIAL_ANALYTICS_LAST_SCENE_ID = "TutorialAnalyticsLastSceneId";
	private static string TUTORIAL_ANALYTICS_FINAL_SCENE_ID = "TutorialAnalyticsFinalSceneId";
	private static string TUTORIAL_ANALYTICS_TOTAL_TIME = "TutorialAnalyticsTotalTime";
	private static string TUTORIAL_ANALYTICS_SEND = "TutorialAnalyticsSend";

	public static void TrySendAnalytics() {
		// The default of 1 means nothing is pending, so this does nothing unless PrepareAnalytics
		// ran since the last send.
		if (PlayerPrefs.GetInt(TUTORIAL_ANALYTICS_SEND, 1) == 0) {
			PlayerPrefs.SetInt(TUTORIAL_ANALYTICS_SEND, 1);
			int finalSceneId = PlayerPrefs.GetInt(TUTORIAL_ANALYTICS_FINAL_SCENE_ID, -2);
			int lastSceneId = PlayerPrefs.GetInt(TUTORIAL_ANALYTICS_LAST_SCENE_ID, -1);
			float totalTime = PlayerPrefs.GetFloat(TUTORIAL_ANALYTICS_TOTAL_TIME, 0);
			Analytics.CustomEvent("tutorialLastScene", new Dictionary<string, object>() {
				{
					"sceneName",
					"scene_" + (lastSceneId == finalSceneId ? 100 : lastSceneId)
				},
				{
					"totalTime",
					totalTime
				}
			});
		}
	}

	/// <summary>
	/// Arms the one-shot report; finalSceneId is stored as the index that counts as completion.
	/// </summary>
	public void PrepareAnalytics(int finalSceneId) {
		PlayerPrefs.SetInt(TUTORIAL_ANALYTICS_SEND, 0);
		PlayerPrefs.SetInt(TUTORIAL_ANALYTICS_FINAL_SCENE_ID, finalSceneId);
	}

	public void SceneAnalytics(int sceneIndex, float timeSec) {
		Analytics.CustomEvent("tutorialTime", new Dictionary<string, object>() {
			{
				"sceneName",
				"scene_" + sceneIndex
			},
			{
				"time",
				timeSec
			}
		});
		totalTime += timeSec;
		PlayerPrefs.SetInt(TUTORIAL_ANALYTICS_LAST_SCENE_ID, sceneIndex);
		PlayerPrefs.SetFloat(TUTORIAL_ANALYTICS_TOTAL_TIME, totalTime);
	}
}
