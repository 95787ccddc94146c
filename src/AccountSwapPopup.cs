/*
 * Popup that asks the user to confirm switching accounts and shows a translated message containing
 * a level number. The static Show formats the text, stores the OK and cancel callbacks and
 * activates the registered instance. Each button hides the popup before running its callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AccountSwapPopup : MonoBehaviour {
	private static AccountSwapPopup instance;

    public Text message;
    public Button okButton;
    public Button cancelButton;
    public Button closeButton;

    private Action okHandler;
    private Action cancelHandler;

    private void Awake() {
        instance = this;
        Close();

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        okButton.onClick.AddListener(OnOkClick);
        closeButton.onClick.AddListener(OnCloseClick);
        cancelButton.onClick.AddListener(OnCancelClick);
    }

    public static void Show(int level, Action okHandler, Action cancelHandler) {
        instance.message.text = string.Format( TranslationManager.GetTranslation( "@Accounts_Swap_Level"), level);
        instance.okHandler = okHandler;
        instance.cancelHandler = cancelHandler;
        instance.gameObject.SetActive(true);
    }

    private void Close() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The close and cancel buttons share the cancel callback, so callers cannot tell the two
    /// apart.
    /// </summary>
    private void OnCloseClick() {
        Close();
        cancelHandler();
    }

    private void OnCancelClick() {
        Close();
        cancelHandler();
    }

    private void OnOkClick() {
        Close();
        okHandler();
    }
}
