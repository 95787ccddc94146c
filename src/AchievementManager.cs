/*
 * Reports scores and score-threshold achievements to Google Play Games through Unity's Social API.
 * Each public call goes through TryInitGooglePlay first, which authenticates through the account
 * manager's Google Play controller only when needed. Achievements that are confirmed unlocked are
 * remembered in PlayerPrefs, so later calls skip them.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class AchievementManager : MonoBehaviour {

	private static AchievementManager instance;
	private static readonly string ios_leaderboard_hiscore = "scoreratings";

	private void Awake() {
		if (instance != null) {
			Destroy (this.gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad (this);
	}

	public static AchievementManager GetInstance() {
		return instance;
	}

	public void CommitScore(int score) {

		TryInitGooglePlay (( successFlag ) => {
			// Nothing is reported when authentication fails.
			if (!successFlag) {
				return;
			}

			SaveMassAchievements(score);

			Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", (bool success) => {
			});

		});
	}

	public void ShowScoreLeaderBoard() {
		TryInitGooglePlay ((success) => {
			if (success) {
				PlayGamesPlatform.Instance.ShowLeaderboardUI ("LEADERBOARD_ID_PLACEHOLDER");
			}
		});
	}

	private void SaveMassAchievements(int mass) {

		// The thresholds are cumulative. A score of 9000 unlocks the first three achievements,
		// because it passes 1000, 3000 and 8000 but not 15000.
		if (mass >= 1000) {
			UnlockAchievement("ACHIEVEMENT_1_ID_PLACEHOLDER");
		}

		if (mass >= 3000) {
			UnlockAchievement("ACHIEVEMENT_2_ID_PLACEHOLDER");
		}

		if (mass >= 8000) {
			UnlockAchievement("ACHIEVEMENT_3_ID_PLACEHOLDER");
		}

		if (mass >= 15000) {
			UnlockAchievement("ACHIEVEMENT_4_ID_PLACEHOLDER");
		}

		if (mass >= 25000) {
			UnlockAchievement("ACHIEVEMENT_5_ID_PLACEHOLDER");
		}
	}

	private void UnlockAchievement(string achKey) {
		// The PlayerPrefs flag is written only after a successful report, so a report that fails
		// is tried again on a later call.
		bool unlocked = PlayerPrefs.GetInt ("achievement_" + achKey, 0) == 1;

		if (!unlocked) {
			TryInitGooglePlay ((bool successFlag) => {
				Social.ReportProgress (achKey, 100.0, (bool success) => {
					if (success) {
						PlayerPrefs.SetInt ("achievement_" + achKey, 1);
					}
				});
			});
		}
	}

	/// <summary>
	/// When the user is already authenticated, the callback runs at once with true. Otherwise it
	/// runs with the result that the controller's Authenticate reports.
	/// </summary>
	private void TryInitGooglePlay(System.Action<bool> callback) {
		if (!AccountManager.Instance.GooglePlayController.IsAuthenticated ()) {

			AccountManager.Instance.GooglePlayController.Authenticate((success) => {
				callback (success);
			});
		} else {
			callback (true);
		}
	}


	private void TryInitAppleCenter(System.Action<bool> callback) {
		if (!AccountManager.Instance.AppleGameController.IsAuthenticated ()) {
			AccountManager.Instance.AppleGameController.Authenticate((success) => {
				callback (success);
			});
		} else {
			callback (true);
		}
	}
}
