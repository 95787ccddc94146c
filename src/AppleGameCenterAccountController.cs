/*
 * Keeps the Game Center identity in one lazily created shared instance; the identity comes only
 * from a saved session, and being linked just means a stored UserInfo exists, while authentication
 * status is read live from the native Game Center wrapper.
 */
using UnityEngine;
using System;

public class AppleGameCenterAccountController : IAccountController {
	static AppleGameCenterAccountController instance;

	UserInfo userInfo;

	bool lastAttemptSuccess = true;

	public static AppleGameCenterAccountController Instance {
		get { 
			if(instance == null) {
				instance = new AppleGameCenterAccountController();
			}

			return instance; 
		}
	}

	public bool IsLinked() {
		return userInfo != null;
	}

	/// <summary>
	/// Replaces whatever identity is stored: a saved session not flagged as Apple clears it, so
	/// IsLinked turns false.
	/// </summary>
	public void LoadLastSession(GameAccountInfo data) {
		if (data.isApple) {
			userInfo = new UserInfo(data.appleUserDisplayName, data.appleUserId);
		} else {
			userInfo = null;
		}
	}
	
	public void Authenticate(Action<bool> callback) {
	}

	public bool IsAuthenticated() {
		return GameCenterAppleAccountNative.Instance.IsAuthenticated();
	}

	public string GetAccessToken() {
		return string.Empty;
	}

	
	public string GetUserName() {
		return userInfo == null ? null : userInfo.userFullName;
	}

	public string GetUserId() {
		return userInfo == null ? null : userInfo.userId;
	}
	
	public void SignOut() {
		userInfo = null;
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
