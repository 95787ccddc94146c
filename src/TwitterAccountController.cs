/*
 * Wraps an Android Twitter plugin singleton for account linking and keeps the Twitter identity in
 * one lazily created shared instance. Each asynchronous plugin step is awaited by subscribing a
 * one-shot handler to the plugin's event, which removes itself when it fires, before the step is
 * started. Authentication always signs out first, then logs in and loads user data, storing name
 * and id only when that load succeeds; token and secret are read straight from the plugin.
 */
using UnityEngine;
using System;

public class TwitterAccountController : IAccountController {
	static TwitterAccountController instance;

	bool isTwitterUserInfoLoaded;

	UserInfo userInfo;

	public static TwitterAccountController Instance {
		get { 
			if(instance == null) {
				instance = new TwitterAccountController();
			}

			return instance; 
		}
	}

	public bool IsLinked() {
		return userInfo != null;
	}


	public void LoadLastSession(GameAccountInfo data) {
		if (data.isTwitter) {
			userInfo = new UserInfo();
			userInfo.userName = data.twUserName;
			userInfo.userId = data.twUserId;
		} else {
			userInfo = null;
		}
	}

	/// <summary>
	/// If the plugin is already initialized the callback runs synchronously; otherwise it runs once
	/// on the init event whatever the result, and the handler unsubscribes so later inits do not
	/// call it again.
	/// </summary>
	public void InitTwitter(Action callback) {
		if (SA_Singleton<AndroidTwitterManager>.Instance.IsInited) {
			callback();
			return;
		}


		// Declared as null first so the lambda can refer to itself when unsubscribing.
		Action<TWResult> initHandler = null;
		initHandler = result => {
			callback();
			SA_Singleton<AndroidTwitterManager>.Instance.OnTwitterInitedAction -= initHandler;
			initHandler = null;
		};
		
		SA_Singleton<AndroidTwitterManager>.Instance.OnTwitterInitedAction += initHandler;
		SA_Singleton<AndroidTwitterManager>.Instance.Init();
	}

	

	public void AuthenticateTwitter(Action callback) {
		// Because SignOut clears UserInfo first, a failed login or data load leaves the controller
		// unlinked rather than holding the previous user.
		SignOut(() => {
			if(!SA_Singleton<AndroidTwitterManager>.Instance.IsAuthed) {
				Action<TWResult> authHandler = null;
				authHandler = result => {
					
					SA_Singleton<AndroidTwitterManager>.Instance.OnAuthCompleteAction -= authHandler;
					authHandler = null;
					
					Debug.Log("AuthenticateTwitter 1 >> " + result.IsSucceeded);


					if (result.IsSucceeded) {
						
						Action<TWResult> dataCompleteHandler = null;
						dataCompleteHandler = (userDataResult) => {
							Debug.Log("AuthenticateTwitter 2 >> " + userDataResult.IsSucceeded);
							SA_Singleton<AndroidTwitterManager>.Instance.OnUserDataRequestCompleteAction -= dataCompleteHandler;
							dataCompleteHandler = null;
							
							Debug.Log("OnTwitterUserDataRequestCompleteAction 3 >> " + userDataResult.IsSucceeded);
							if(userDataResult.IsSucceeded) {
								//Getting instanse of the user at TM
								var twitterUserInfo = SA_Singleton<AndroidTwitterManager>.Instance.userInfo;
								// A successful load without a user object still leaves UserInfo
								// null; the callback runs either way, so the settings row checks
								// IsTwitterUserAuthenticated itself.
								if(twitterUserInfo != null) {
									var newUserInfo = new UserInfo();
									newUserInfo.userName = twitterUserInfo.name;
									newUserInfo.userId = twitterUserInfo.id;
									userInfo = newUserInfo;
								}
								
							} else {
								Debug.Log("Opps, user data load failed, something was wrong");
							}
							callback();   
						};
							
						SA_Singleton<AndroidTwitterManager>.Instance.OnUserDataRequestCompleteAction += dataCompleteHandler;
						SA_Singleton<AndroidTwitterManager>.Instance.LoadUserData();

					} else {
						callback();
					}
				};
				SA_Singleton<AndroidTwitterManager>.Instance.OnAuthCompleteAction += authHandler;
				SA_Singleton<AndroidTwitterManager>.Instance.AuthenticateUser();
			} else {
				Debug.Log("AuthenticateTwitter 4");
				callback();
			}   
		});
	}


	public void SignOut() {
		SignOut(null);
	}

	/// <summary>
	/// Plugin logout happens only when the plugin reports an authenticated user, but the local
	/// identity is cleared and a non-null callback is invoked in every case.
	/// </summary>
	public void SignOut(Action callback) {
		if(SA_Singleton<AndroidTwitterManager>.Instance.IsAuthed) {
			isTwitterUserInfoLoaded = false;
			SA_Singleton<AndroidTwitterManager>.Instance.LogOut();
		} 
		userInfo = null;
		
		if(!object.ReferenceEquals(callback, null)) {
			callback();
		}
	}




	public string GetUserName() {
		return userInfo == null ? null : userInfo.userName;
	}
	
	public string GetUserId() {
		return userInfo == null ? null : userInfo.userId;
	}

	public bool IsTwitterUserAuthenticated() {
		return SA_Singleton<AndroidTwitterManager>.Instance.IsAuthed;
	}

	public string GetAccessToken() {
		return SA_Singleton<AndroidTwitterManager>.Instance.AccessToken;
	}

	public string GetAccessTokenSecret() {
		return SA_Singleton<AndroidTwitterManager>.Instance.AccessTokenSecret;
	}

    public bool IsEnabled() {
		return true;
    }

    public class UserInfo {
		public string userName;
		public string userId;
	}
}
