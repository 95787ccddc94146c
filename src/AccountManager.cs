/*
 * Keeps one persistent holder for the five social account controllers and counts linked accounts
 * across them. The first instance to wake becomes the static instance, survives scene loads and
 * caches each controller's own Instance; any later copy destroys its GameObject. The properties
 * and Get methods return these cached references, so they are null until Awake has run.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AccountManager : MonoBehaviour {

	private static AccountManager instance;

	private VKAccountController _vkController;
	private TwitterAccountController _twitterController;
	private FacebookAccountController _facebookController;
	private AppleGameCenterAccountController _appleGameController;
	private GooglePlayAccountController _googlePlayController;

	public VKAccountController VKController {
		get {
			return _vkController;
		}
	}

	public TwitterAccountController TwitterController {
		get {
			return _twitterController;
		}
	}

	public FacebookAccountController FacebookController {
		get {
			return _facebookController;
		}
	}

	public AppleGameCenterAccountController AppleGameController {
		get {
			return _appleGameController;
		}
	}

	public GooglePlayAccountController GooglePlayController {
		get {
			return _googlePlayController;
		}
	}

	public static AccountManager Instance {
		get {
			return instance;
		}
	}

	private void Awake() {

		// Duplicates return before InitControllers, so only the surviving instance ever caches
		// controllers.
		if (instance != null) {
			Destroy (this.gameObject);
			return;
		}

		instance = this;

		DontDestroyOnLoad (this);

		InitControllers ();
	}

	private void InitControllers() {
		_vkController = VKAccountController.Instance;
		_twitterController = TwitterAccountController.Instance;
   		_facebookController = FacebookAccountController.Instance;
		_appleGameController = AppleGameCenterAccountController.Instance;
		_googlePlayController = GooglePlayAccountController.Instance;
	}

    public static AccountManager GetInstance() {
        return instance;
	}

	public void AuthenticateDefault() {
	}

	public TwitterAccountController GetTwitterController() {
		return _twitterController;
	}

	public VKAccountController GetVKController() {
		return _vkController;
	}

	public FacebookAccountController GetFacebookController() {
		return _facebookController;
	}

	public AppleGameCenterAccountController GetAppleGameCenterController() {
		return _appleGameController;
	}

	public GooglePlayAccountController GetGooglePlayController() {
		return _googlePlayController;
	}

	/// <summary>
	/// Counts the controllers whose IsLinked is true, from 0 to 5, without checking whether the
	/// network is enabled.
	/// </summary>
	public int GetLinkTotal() {
		int total = 0;
		if (_vkController.IsLinked()) {
			total++;
		}
		if (_twitterController.IsLinked()) {
			total++;
		}
		if (_facebookController.IsLinked()) {
			total++;
		}
		if (_appleGameController.IsLinked()) {
			total++;
		}
		if (_googlePlayController.IsLinked()) {
			total++;
		}

		return total;
	}

	/// <summary>
	/// Like GetLinkTotal, but a link counts only when its network is also enabled. Example: VK
	/// linked but disabled, plus Facebook linked and enabled, gives GetLinkTotal 2 and
	/// GetActiveLinkTotal 1. SettingsAccountUIHelper uses this value to block removing the last
	/// account.
	/// </summary>
	public int GetActiveLinkTotal() {
		int total = 0;
    	if (_vkController.IsEnabled() && _vkController.IsLinked()) {
    		total++;
    	}
    	if (_twitterController.IsEnabled() && _twitterController.IsLinked()) {
    		total++;
    	}
    	if (_facebookController.IsEnabled() && _facebookController.IsLinked()) {
    		total++;
    	}
    	if (_appleGameController.IsEnabled() && _appleGameController.IsLinked()) {
    		total++;
    	}
    	if (_googlePlayController.IsEnabled() && _googlePlayController.IsLinked()) {
    		total++;
    	}

		return total;
    }

}
