/*
 * Lazily created singleton that wraps Google Play Games sign-in through Unity's Social API.
 * Authenticate activates the Play Games platform and then authenticates the local user. On success
 * it caches the user's name and id, and it raises OnGooglePlayGamesAuthenticateStatusChange before
 * calling back.
 */
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class GooglePlayAccountNative {

	private string playGamesUserName;
	private string playGamesUserId;

	public Action OnGooglePlayGamesAuthenticateStatusChange = () => {
	};

	private static GooglePlayAccountNative instance = null;
	public static GooglePlayAccountNative Instance {
		get {
			if (instance == null) {
				instance = new GooglePlayAccountNative ();
			}
			return instance;
		}
	}

	public void Authenticate(Action<bool> callback) {
		PlayGamesPlatform.Activate ();
		
		Social.localUser.Authenticate ((success) => {
			OnGooglePlayGamesConnected(success);
			callback(success);
		});
	}

	private void OnGooglePlayGamesConnected (bool success) {
		// Both conditions must hold before the name and id are cached. The status event is raised
		// whatever the outcome.
		if (success && Social.localUser.authenticated) {
			Debug.Log ("GooglePlayGames Connected!");

			playGamesUserName = Social.localUser.userName;
			playGamesUserId = Social.localUser.id;
		} else {
			Debug.Log ("GooglePlayGames Connection failed");
		}

		OnGooglePlayGamesAuthenticateStatusChange();
	}

	public void SignOut() {
		PlayGamesPlatform.Instance.SignOut ();
		OnGooglePlayGamesAuthenticateStatusChange();
	}

	public string GetUserName() {
		return playGamesUserName;
	}

	public string GetUserId() {
		return playGamesUserId;
	}

	/// <summary>
	/// Reads the live Social state rather than the cached fields, so the cached name and id can
	/// outlast a sign-out.
	/// </summary>
	public bool IsAuthenticated() {
		return Social.localUser.authenticated;
	}

	public string GetAccessToken() {
		return PlayGamesPlatform.Instance.GetAccessToken ();
	}
}
