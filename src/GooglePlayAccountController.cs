/*
 * Tracks the Google Play Games identity through the native wrapper in one lazily created shared
 * instance, storing name and id when native sign-in reports a player or when a saved session
 * supplies them.
 */
using UnityEngine;
using System;
using Facebook;
using Facebook.Unity;

public class GooglePlayAccountController : IAccountController {
	static GooglePlayAccountController instance;

	UserInfo userInfo;

	bool lastAttemptSuccess = true;

	public static GooglePlayAccountController Instance {
		get { 
			if(instance == null) {
				instance = new GooglePlayAccountController();
			}

			return instance; 
		}
	}

    public bool IsLinked() {
		return userInfo != null;
	}

	public void LoadLastSession(GameAccountInfo data) {
		if (data.isGoogle) {
			userInfo = new UserInfo(data.googleUserName, data.googleUserId);
		} else {
			userInfo = null;
		}
	}
	
	/// <summary>
	/// If already authenticated, fills UserInfo from the native side when empty and reports true.
	/// Otherwise it tries native sign-in; after one failed attempt lastAttemptSuccess stays false
	/// and later calls report false at once without retrying.
	/// </summary>
	public void Authenticate(Action<bool> callback) {
		var native = GooglePlayAccountNative.Instance;
		if (!native.IsAuthenticated()) {
			// Попытка авторизации не удалась, не смысла пытаться заново, метод не вызвать. Тоже выходим
			if (!lastAttemptSuccess) {
				callback(false);
				return;
			}

			native.Authenticate((success) => {
				if(success) {
					userInfo = new UserInfo(native.GetUserName(), native.GetUserId());
				}
				lastAttemptSuccess = success;
				callback(success);
			});
		} else {
			if (userInfo == null) {
				userInfo = new UserInfo(native.GetUserName(), native.GetUserId());
			}
			callback(true);
		}
	}

	public void SignOut() {
		userInfo = null;
		GooglePlayAccountNative.Instance.SignOut();
	}

	/// <summary>
	/// No token is provided for Google Play, so the link request receives an empty string.
	/// </summary>
	public string GetAccessToken() {
		return string.Empty;
	}

	public string GetUserName() {
		return userInfo == null ? null : userInfo.userFullName;
	}

	public string GetUserId() {
		return userInfo == null ? null : userInfo.userId;
	}

	public bool IsAuthenticated() {
		return GooglePlayAccountNative.Instance.IsAuthenticated();
	}

    public bool IsEnabled() {
		return false;
    }


	public class UserInfo {
		public string userFullName;
		public string userId;

		public UserInfo(string name, string id) {
			userFullName = name;
			userId = id;
		}
	}
}
