/*
 * Google Play row of the account settings screen: linking goes through native Google Play sign-in,
 * and unlinking is refused when the helper's last-account check returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsGooglePlayAccountUI : BaseSettingsAccountUI {
	protected override bool IsEnabled() {
		return AccountManager.Instance.GooglePlayController.IsEnabled();
	}

	protected override IAccountController GetAccountController() {
		return AccountManager.GetInstance().GooglePlayController;
	}

	protected override void OnLinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@GooglePlay_Proccess_Link"));
		var controller = AccountManager.GetInstance().GooglePlayController;
		controller.Authenticate((success) => {
			// Branches on the native IsAuthenticated state rather than the success flag passed in;
			// the access token sent is the controller's empty string.
			if (controller.IsAuthenticated()) {
				Debug.Log("googlePlayController > IsAuthenticated=true, success=" + success 
				          	+ ", id=" + controller.GetUserId()
				          	+ ", token=" + controller.GetAccessToken()
				          	+ ", name=" + controller.GetUserName()
				          );
				var linker = new AccountLinker();
				linker.LinkerSuccessCallback += () => {
					SettingsAccountUI.ActivateMainPanel();
				};

				// A cancelled link signs the player out both locally and on the native side.
				linker.LinkerCanceledCallback += () => {
					GetAccountController().SignOut();
					SettingsAccountUI.ActivateMainPanel();
				};
				
				linker.ProccessAccountLink(RequestLinkAccount.SocialType.SOCIAL_GOOGLE_PLAY, 
				                           controller.GetUserId(), 
				                           controller.GetAccessToken(), 
				                           controller.GetUserName());
			} else {
				Debug.Log("googlePlayController > IsAuthenticated=false, success=" + success);
				SettingsAccountUI.ActivateMainPanel();
			}
		});
	}

	protected override void OnUnlinkButtonClick() {
		// When the check fails, the screen stays as it is and no unlink request is sent.
		if (!SettingsAccountUIHelper.CheckRemoveLastAccount()) {
			return;
		}
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@GooglePlay_Proccess_Unlink"));
		
		var linker = new AccountUnlinker();
		linker.LinkerCallback += () => {
			SettingsAccountUI.ActivateMainPanel();
		};

		linker.ProccessAccountUnlink(RequestLinkAccount.SocialType.SOCIAL_GOOGLE_PLAY);
	}
}
