/*
 * VK row of the account settings screen: linking initializes the VK controller, authenticates and
 * forwards user id, access token and name to the server link request; unlinking sends the unlink
 * request directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsVKAccountUI : BaseSettingsAccountUI {
	protected override bool IsEnabled() {
		return AccountManager.Instance.VKController.IsEnabled();
	}

	protected override IAccountController GetAccountController() {
		return AccountManager.GetInstance().VKController;
	}

	protected override void OnLinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@VK_Proccess_Link"));
		var controller = AccountManager.Instance.VKController;
		controller.InitVK(() => {
			// Each stage checks its own flag and goes back to the main panel when initialization
			// or login did not succeed.
			if (AccountManager.Instance.VKController.IsInit) {
				AccountManager.Instance.VKController.AuthenticateVK(() => {
					if (AccountManager.Instance.VKController.IsVKUserAuthenticated()) {
						var linker = new AccountLinker();
						linker.LinkerSuccessCallback += () => {
							SettingsAccountUI.ActivateMainPanel();
						};

						// A cancelled server link signs the VK controller out so the local
						// identity is dropped.
						linker.LinkerCanceledCallback += () => {
							GetAccountController().SignOut();
							SettingsAccountUI.ActivateMainPanel();
						};
						
						linker.ProccessAccountLink(RequestLinkAccount.SocialType.SOCIAL_VK, 
						                           AccountManager.Instance.VKController.GetUserId(), 
						                           AccountManager.Instance.VKController.GetAccessToken(), 
						                           AccountManager.Instance.VKController.GetUserName());
					} else {
						SettingsAccountUI.ActivateMainPanel();
					}
				});
			} else {
				SettingsAccountUI.ActivateMainPanel();
			}
		});
	}

	protected override void OnUnlinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@VK_Proccess_Unlink"));
		
		var linker = new AccountUnlinker();
		linker.LinkerCallback += () => {
			SettingsAccountUI.ActivateMainPanel();
		};

		linker.ProccessAccountUnlink(RequestLinkAccount.SocialType.SOCIAL_VK);
	}
}
