/*
 * Lazily created singleton that caches the Game Center player's display name and id after
 * authentication and returns them through its getters.
 */
using System;
using UnityEngine;

public class GameCenterAppleAccountNative {

	private string userName;
	private string userId;
	private bool appleGameCenterAuthInit;

	private static GameCenterAppleAccountNative instance = null;
	public static GameCenterAppleAccountNative Instance {
		get {
			if (instance == null) {
				instance = new GameCenterAppleAccountNative ();
			}
			return instance;
		}
	}

	public void Authenticate(Action<bool> callback) {
	}

	/// <summary>
	/// On failure the flag is cleared and the error is logged, but the name and id keep any values
	/// from an earlier success.
	/// </summary>
	private void OnAppleGameCenterAuthFinished(ISN_Result res){
		if(res.IsSucceeded) {
			appleGameCenterAuthInit = true;
			userName = GameCenterManager.Player.DisplayName;
			userId = GameCenterManager.Player.Id;
		} else {
			appleGameCenterAuthInit = false;
			Debug.Log("Game Center Player auth failed: " + res.Error);
		}
	}

	public void SignOut() {
	}
		
	public string GetUserName() {
		return userName;
	}

	public string GetUserId() {
		return userId;
	}

	public bool IsAuthenticated() {
		return false;
	}


}
