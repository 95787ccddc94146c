/*
 * Switches the account settings view between the account list and a progress panel that shows a
 * message. The static methods act on the instance stored in Awake, so an instance must have woken
 * before they are called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsAccountUI : MonoBehaviour {
    public enum PanelType {
        ACCOUNTS,
        PROCCESS
    };

    private static SettingsAccountUI instance;

    public Transform panelAccounts;
    public Transform panelProccess;
    public Text progressText;

    void Awake() {
    	instance = this;
    }

	public static void ActivateProccessPanel(string msg) {
		instance.progressText.text = msg;
		instance.ActivatePanel (SettingsAccountUI.PanelType.PROCCESS);
	}

	public static void ActivateMainPanel() {
		instance.ActivatePanel (SettingsAccountUI.PanelType.ACCOUNTS);
	}

	private void ActivatePanel(PanelType panelType) {
		// Both panels are hidden first, so exactly one of them is visible afterwards.
		panelAccounts.gameObject.SetActive (false);
		panelProccess.gameObject.SetActive (false);

		switch (panelType) {
			case SettingsAccountUI.PanelType.ACCOUNTS:
				panelAccounts.gameObject.SetActive (true);
			break;
			case SettingsAccountUI.PanelType.PROCCESS:
				panelProccess.gameObject.SetActive (true);
			break;
		}
	}
}
