/*
 * Confirmation popup with an OK button and a close button. Awake registers the scene instance
 * statically, hides it and connects the buttons. Show stores two callbacks and activates the
 * popup, and each click hides it before calling one callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AccountRemoveLastPopup : MonoBehaviour {
    private static AccountRemoveLastPopup instance;

    public Button okButton;
    public Button closeButton;

    private Action okHandler;
    private Action cancelHandler;

    private void Awake() {
        instance = this;
        Close();

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        okButton.onClick.AddListener(OnOkClick);
        closeButton.onClick.AddListener(OnCloseClick);
    }

    public static void Show() {
        // The no-op callbacks keep the click handlers from invoking a null delegate.
        Show(() => {}, () => {});
    }

    public static void Show(Action okHandler, Action cancelHandler) {
        instance.okHandler = okHandler;
        instance.cancelHandler = cancelHandler;
        instance.gameObject.SetActive(true);
    }

    private void Close() {
        this.gameObject.SetActive(false);
    }

    private void OnCloseClick() {
        Close();
        cancelHandler();
    }

    private void OnOkClick() {
        Close();
        okHandler();
    }
}
