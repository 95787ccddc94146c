/*
 * Game Center row of the account settings screen: it points the shared base UI at the Apple
 * controller and drives link and unlink requests, showing a progress panel until the request
 * finishes and then returning to the main panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsAppleGameCenterAccountUI : BaseSettingsAccountUI {
	protected override bool IsEnabled() {
		return AccountManager.Instance.AppleGameController.IsEnabled();
	}

	protected override IAccountController GetAccountController() {
		return AccountManager.GetInstance().AppleGameController;
	}

	protected override void OnLinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@AppleGameCenter_Proccess_Link"));
		var controller = AccountManager.GetInstance().AppleGameController;
		// Only a successful authentication reaches the server link; if the link is cancelled, the
		// controller is signed out so IsLinked reports false again.
		controller.Authenticate((success) => {
			if (success) {
				var linker = new AccountLinker();
				linker.LinkerSuccessCallback += () => {
					SettingsAccountUI.ActivateMainPanel();
				};

				linker.LinkerCanceledCallback += () => {
					GetAccountController().SignOut();
					SettingsAccountUI.ActivateMainPanel();
				};

				linker.ProccessAccountLink(RequestLinkAccount.SocialType.SOCIAL_APPLE_GAME_CENTER, 
				                           controller.GetUserId(), 
				                           controller.GetAccessToken(), 
				                           controller.GetUserName());
			} else {
				SettingsAccountUI.ActivateMainPanel();
			}
		});
	}

	protected override void OnUnlinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@AppleGameCenter_Proccess_Unlink"));
		
		var linker = new AccountUnlinker();
		linker.LinkerCallback += () => {
			SettingsAccountUI.ActivateMainPanel();
		};

		linker.ProccessAccountUnlink(RequestLinkAccount.SocialType.SOCIAL_APPLE_GAME_CENTER);
	}
}
