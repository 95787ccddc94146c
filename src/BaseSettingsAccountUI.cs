/*
 * Base class for one settings row per social network, with link and unlink buttons and the user's
 * name and id. Subclasses supply the controller, whether the network is enabled and the click
 * actions. Every GameAccountInfo packet reloads the controller's session from that packet and
 * redraws the row, and re-enabling the row redraws it too.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseSettingsAccountUI : MonoBehaviour {
    public Text networkDesc;
    public Text userNameText;
	public Text userIdText;
	public Button linkButton;
	public Button unlinkButton;

	protected abstract bool IsEnabled();
	protected abstract void OnLinkButtonClick();
	protected abstract void OnUnlinkButtonClick();
	protected abstract IAccountController GetAccountController();
	private NetworkManager.PacketHookHandler accountInfoHook;

    void Awake() {
        // The delegate is kept in a field so that OnDestroy removes the same instance that was
        // registered.
        accountInfoHook = (Packet packet) => {
            GetAccountController().LoadLastSession((GameAccountInfo)packet);
            UpdateUIState();
        };
        NetworkManager.Instance.AddPacketHook(typeof(GameAccountInfo), accountInfoHook);
    }

    void OnDestroy() {
        // The hook goes with the row, so later packets do not reach a destroyed one.
        NetworkManager.Instance.RemovePacketHook(typeof(GameAccountInfo), accountInfoHook);
    }

	void Start() {
		// A disabled network hides its row before any button listener is attached.
		if (!IsEnabled()) {
			gameObject.SetActive(false);
			return;
		}

        this.linkButton.onClick.AddListener(OnLinkButtonClick);
        this.unlinkButton.onClick.AddListener(() => {
            // Unlinking is refused, with a popup, when it would leave no enabled linked account.
            if (!SettingsAccountUIHelper.CheckRemoveLastAccount()) {
                return;
            }
            
			OnUnlinkButtonClick();
		});
	}

    protected void OnEnable() {
        UpdateUIState();
    }

	protected void UpdateUIState() {
		IAccountController accountController = GetAccountController();

		this.linkButton.gameObject.SetActive (!accountController.IsLinked());
		this.unlinkButton.gameObject.SetActive (accountController.IsLinked());

        // networkDesc is optional, and rows without it skip this step.
        if (this.networkDesc != null) {
            this.networkDesc.gameObject.SetActive(!accountController.IsLinked());
        }

		this.userNameText.text = accountController.GetUserName();
		this.userIdText.text = accountController.GetUserId();
	}
}
