/*
 * Guards unlinking: when one or no enabled, linked account remains, it shows a popup and returns
 * false; otherwise it returns true.
 */
using UnityEngine;

public class SettingsAccountUIHelper {

    public static bool CheckRemoveLastAccount() {
        if (AccountManager.Instance.GetActiveLinkTotal() <= 1) {
        	AccountRemoveLastPopup.Show();
            return false;
        }

        return true;
    }

}
