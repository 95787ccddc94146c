/*
 * Twitter row of the account settings screen: linking initializes the Twitter plugin,
 * authenticates the user and sends id, name and a JSON object holding token and secret to the
 * server link request; unlinking logs out locally first and only then sends the unlink request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsTwitterAccountUI : BaseSettingsAccountUI {
	/// <summary>
	/// Serialized with LitJson so both token parts travel in the single access-token argument of
	/// the link request; the field names become the JSON keys.
	/// </summary>
	class TwitterTokenInfo {
		public string token;
		public string secret;
	}
	
	protected override bool IsEnabled() {
		return AccountManager.Instance.TwitterController.IsEnabled();
	}

	protected override IAccountController GetAccountController() {
		return AccountManager.GetInstance().TwitterController;
	}

	protected override void OnLinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@TW_Proccess_Link"));
		var controller = AccountManager.Instance.TwitterController;
		controller.InitTwitter(() => {
			Debug.Log("twitterController.InitTwitter: true, AuthenticateTwitter=" + controller.IsTwitterUserAuthenticated());
			// AuthenticateTwitter begins by signing out any current session, and its callback also
			// runs on failure, hence the login check inside.
			controller.AuthenticateTwitter(() => {
				Debug.Log("AuthenticateTwitter: " + controller.IsTwitterUserAuthenticated());
				if(controller.IsTwitterUserAuthenticated()) {
					Debug.Log("AuthenticateTwitter done > id=" + controller.GetUserId() + ", name=" + controller.GetUserName());

					var linker = new AccountLinker();
					linker.LinkerSuccessCallback += () => {
						SettingsAccountUI.ActivateMainPanel();
					};

					linker.LinkerCanceledCallback += () => {
						GetAccountController().SignOut();
						SettingsAccountUI.ActivateMainPanel();
					};

					var tokenData = new TwitterTokenInfo();
					tokenData.token = controller.GetAccessToken();
					tokenData.secret = controller.GetAccessTokenSecret();

					var accessToken = LitJson.JsonMapper.ToJson(tokenData);
					
					linker.ProccessAccountLink(RequestLinkAccount.SocialType.SOCIAL_TW, 
					                           controller.GetUserId(), 
					                           accessToken, 
					                           controller.GetUserName());

				} else {
					SettingsAccountUI.ActivateMainPanel();
				}
			});
		});
	}

	protected override void OnUnlinkButtonClick() {
		SettingsAccountUI.ActivateProccessPanel(TranslationManager.GetTranslation("@TW_Proccess_Unlink"));
		
		var accountManager = AccountManager.GetInstance();
		// SignOut runs its callback synchronously, so the unlink request goes out right after the
		// local logout.
		accountManager.TwitterController.SignOut(() => {
			var linker = new AccountUnlinker();
			linker.LinkerCallback += () => {
				SettingsAccountUI.ActivateMainPanel();
			};

			linker.ProccessAccountUnlink(RequestLinkAccount.SocialType.SOCIAL_TW);
		});
	}
}
