/*
 * Wraps the Facebook SDK for account linking. InitFacebook must have succeeded before
 * AuthenticateFacebook does anything: it logs in with read permissions, asks the Graph API for the
 * first and last name and stores id and name as UserInfo. Listeners learn of changes through two
 * delegates, one for a changed stored user and one for possible login-state changes.
 * LoadLastSession restores the identity from a saved session; SignOut clears it and logs out of
 * the SDK.
 */
using UnityEngine;
using System;
using Facebook;
using Facebook.Unity;
using System.Collections.Generic;

public class FacebookAccountController : IAccountController {
	/// <summary>
	/// Both delegates start as empty lambdas so they can be invoked without a null check;
	/// subscribers attach with +=.
	/// </summary>
	public Action OnFacebookAuthenticateStatusChange = () => {};
	public Action<UserInfo, UserInfo> OnFacebookUserChange = (oldUser, user) => {};

	static FacebookAccountController instance;

	UserInfo userInfo;
	
	public static FacebookAccountController Instance {
		get { 
			if(instance == null) {
				instance = new FacebookAccountController();
			}

			return instance; 
		}
	}

	public bool IsLinked() {
		return userInfo != null;
	}

	/// <summary>
	/// Only the Facebook branch notifies OnFacebookUserChange, passing the previous UserInfo
	/// (possibly null) first; clearing on a non-Facebook session fires nothing.
	/// </summary>
	public void LoadLastSession(GameAccountInfo data) {
		if (data.isFB) {
			var oldUserInfo = userInfo;
			userInfo = new UserInfo();
			userInfo.fullName = data.fbUserFullName;
			userInfo.userId = data.fbUserId;
			OnFacebookUserChange(oldUserInfo, userInfo);
		} else {
			userInfo = null;
		}
	}

	/// <summary>
	/// The callback runs whether initialization succeeded or not, so callers must check state
	/// afterwards.
	/// </summary>
	public void InitFacebook(Action callback) {
		if(!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(() => {
                OnFacebookInitCallback();
				callback();
            }, OnFacebookHideUnity);
		} else {
			callback();
		}
	}
	

	/// <summary>
	/// Without an initialized SDK the callback fires at once and nothing changes.
	/// </summary>
	public void AuthenticateFacebook(Action callback) {
		if(FB.IsInitialized) {
         	// Signal an app activation App Event
         	FB.ActivateApp();
         	LoginFacebook(callback);
		} else {
			callback();
		}
	}

	void OnFacebookInitCallback() {
        if (FB.IsInitialized) {
            Debug.Log("The Facebook SDK is successfully initialized");
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
		}

	}
	

	void OnFacebookHideUnity(bool isGameShown) {
	}

	void LoginFacebook(Action callback) {
		// Login into Facebook
		var perms = new List<string>(){"public_profile", "email", "user_friends"};

		FB.LogInWithReadPermissions(perms, (res) => {
			AuthFacebookCallback(res, callback);
		});
	}

	public string GetAccessToken() {
		var accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
		if (accessToken == null) {
			return null;
		}

		return accessToken.TokenString;
	}
	
	private void TryUpdateUserInfo(string fullName) {
		var accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
		if (accessToken == null) {
			return;
		}

		// Replaces UserInfo and notifies only when none is stored or the token's user id or the
		// fetched name differs; fetching "Ann Lee" again for the same id fires nothing.
		if (userInfo == null || userInfo.userId != accessToken.UserId || userInfo.fullName != fullName) {
			var newUserInfo = new UserInfo();
			newUserInfo.fullName = fullName;
			newUserInfo.userId = accessToken.UserId;
			var oldUserInfo = userInfo;
			userInfo = newUserInfo;
			OnFacebookUserChange(oldUserInfo, userInfo);
		}


	}

	/// <summary>
	/// Each path ends in the caller's callback; on login it runs only after the asynchronous name
	/// request returns, while the status event at the end fires immediately and again once a name
	/// arrives.
	/// </summary>
	void AuthFacebookCallback(ILoginResult result, Action callback) {
		if (result.Error != null) {
			Debug.Log("Error Response: " + result.Error);
			callback();
		} else if (FB.IsLoggedIn) {
			AccessToken token = AccessToken.CurrentAccessToken;
			Debug.Log("Facebook: " + token.UserId);
			foreach(string perm in token.Permissions) {
				Debug.Log("Facebook: " + perm);
			}
			FB.API("/me?fields=first_name,last_name", HttpMethod.GET, (infoResult) => {
				if(infoResult.ResultDictionary != null) {
					string firstName = infoResult.ResultDictionary["first_name"].ToString();
					string lastName = infoResult.ResultDictionary["last_name"].ToString();
					TryUpdateUserInfo(firstName + " " + lastName);
					OnFacebookAuthenticateStatusChange();
				}
				callback();
			});
		} else {
			Debug.Log("Facebook: User cancelled login");
			callback();
		}
		OnFacebookAuthenticateStatusChange();
	}

	public string GetUserName() {
		return userInfo == null ? null : userInfo.fullName;
	}

	public string GetUserId() {
		return userInfo == null ? null : userInfo.userId;
	}
	
	public bool IsFacebookUserAuthenticated() {
		return FB.IsLoggedIn && AccessToken.CurrentAccessToken != null;
	}
	
	public void SignOut() {
		userInfo = null;
		FB.LogOut();
		OnFacebookAuthenticateStatusChange();
	}

    public bool IsEnabled() {
		return true;
    }

    public class UserInfo {
		public string fullName;
		public string userId;
	}
}
