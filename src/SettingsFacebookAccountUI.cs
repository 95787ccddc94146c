/*
 * Facebook row of the account settings screen: linking initializes the SDK, logs the user in, then
 * sends user id, access token and name to the server link request, while unlinking only sends the
 * unlink request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsFacebookAccountUI : BaseSettingsAccountUI {
	protected override bool IsEnabled() {
		return AccountManager.Instance.FacebookController.IsEnabled();
	}

	protected override IAccountController GetAccountController() {
		return AccountManager.GetInstance().FacebookController;
	}

	protected override void OnLinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@FB_Proccess_Link"));
		var facebook = AccountManager.Instance.FacebookController;
		facebook.InitFacebook(() => {
			facebook.AuthenticateFacebook(() => {
				// The authentication callback also runs after init failure, error or cancellation,
				// so login is checked again here; a cancelled server link signs out locally and
				// logs out of the SDK.
				if(facebook.IsFacebookUserAuthenticated()) {
					var linker = new AccountLinker();
					linker.LinkerSuccessCallback += () => {
						SettingsAccountUI.ActivateMainPanel();
					};

					linker.LinkerCanceledCallback += () => {
						GetAccountController().SignOut();
						SettingsAccountUI.ActivateMainPanel();
					};
					
					linker.ProccessAccountLink(RequestLinkAccount.SocialType.SOCIAL_FB, 
					                           facebook.GetUserId(), 
					                           facebook.GetAccessToken(), 
					                           facebook.GetUserName());
				} else {
					SettingsAccountUI.ActivateMainPanel();
				}
			});
		});
	}

	/// <summary>
	/// Unlinking leaves the SDK session and the locally stored identity as they are.
	/// </summary>
	protected override void OnUnlinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@FB_Proccess_Unlink"));
		
		var linker = new AccountUnlinker();
		linker.LinkerCallback += () => {
			SettingsAccountUI.ActivateMainPanel();
		};

		linker.ProccessAccountUnlink(RequestLinkAccount.SocialType.SOCIAL_FB);
	}
}
