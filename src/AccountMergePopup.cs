/*
 * Shows a modal choice between keeping local and keeping remote account data, with translated
 * labels that include level numbers. The scene's single popup sets itself as the static instance
 * in Awake, hides itself and connects its buttons. The static Show overloads then set the texts,
 * store the callbacks and activate the popup. Each button click hides the popup first and then
 * runs its stored callback; the close and cancel buttons both run the cancel callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AccountMergePopup : MonoBehaviour {
	/// <summary>
	/// Set in Awake. Show dereferences it, so calling Show before this component's Awake has run
	/// throws NullReferenceException.
	/// </summary>
	private static AccountMergePopup instance;

    public Text acceptLocalText;
    public Text acceptRemoteText;

    public Button acceptLocalButton;
    public Button acceptRemoteButton;
    public Button cancelButton;
    public Button closeButton;

    private Action acceptLocalHandler;
    private Action acceptRemoteHandler;
    private Action cancelHandler;

    private void Awake() {
        instance = this;
        Close();

        // Moves the panel onto its anchor point, wherever it was placed in the editor.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        acceptLocalButton.onClick.AddListener(OnAcceptLocalClick);
        acceptRemoteButton.onClick.AddListener(OnAcceptRemoteClick);
        closeButton.onClick.AddListener(OnCloseClick);
        cancelButton.onClick.AddListener(OnCancelClick);
    }

    /// <summary>
    /// Remote-only variant. The local button is hidden and its handler is replaced with a no-op, so
    /// a handler left over from an earlier two-choice Show cannot run.
    /// </summary>
    public static void Show(int levelRemote, Action acceptHandler, Action cancelHandler) {
        // The translated template takes the level as argument {0}. For example, with levelRemote
        // 12 the placeholder becomes "12".
        instance.acceptRemoteText.text = string.Format( TranslationManager.GetTranslation( "@Accounts_Accept_Remote_Level"), levelRemote);

        instance.acceptLocalButton.gameObject.SetActive(false);
        instance.acceptRemoteButton.gameObject.SetActive(true);

        instance.acceptLocalHandler = new Action( () => {});
        instance.acceptRemoteHandler = acceptHandler;
        instance.cancelHandler = cancelHandler;

        instance.gameObject.SetActive( true);
    }

    public static void Show(int levelLocal, int levelRemote, Action acceptLocalHandler, Action acceptRemoteHandler, Action cancelHandler) {
        instance.acceptLocalText.text = string.Format( TranslationManager.GetTranslation( "@Accounts_Accept_Local_Level"), levelLocal);
        instance.acceptRemoteText.text = string.Format( TranslationManager.GetTranslation( "@Accounts_Accept_Remote_Level"), levelRemote);

        instance.acceptLocalButton.gameObject.SetActive(true);
        instance.acceptRemoteButton.gameObject.SetActive(true);

        instance.acceptLocalHandler = acceptLocalHandler;
        instance.acceptRemoteHandler = acceptRemoteHandler;
        instance.cancelHandler = cancelHandler;

        instance.gameObject.SetActive( true);
    }

    private void Close() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The popup is hidden before the handler runs, so a handler that calls Show again leaves the
    /// popup visible.
    /// </summary>
    private void OnCloseClick() {
        Close();
        cancelHandler();
    }

    private void OnCancelClick() {
        Close();
        cancelHandler();
    }

    private void OnAcceptLocalClick() {
        Close();
    	acceptLocalHandler();
    }

    private void OnAcceptRemoteClick() {
        Close();
        acceptRemoteHandler();
    }
}
