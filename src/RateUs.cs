/*
 * Decides whether to show the rate-the-app dialog and records the player's answer. Check stays
 * silent for the rest of the session after "remind", and for good after "rate" or "decline", which
 * are stored as DoNotRate = 1 in PlayerPrefs; otherwise it builds a translated Android popup and
 * listens for its result.
 */
using UnityEngine;

public class RateUs
{
    /// <summary>
    /// Lasts only for the session, since this static field is never saved.
    /// </summary>
    private static bool forgetThisSession = false;
    private static bool doNotRate = false;

    public static void Check()
    {
        if (forgetThisSession)
            return;
        if (doNotRate)
            return;
        // The stored choice is read on each call until it is found set, after which the cached
        // flag returns early.
        doNotRate = PlayerPrefs.GetInt("DoNotRate", 0) == 1;
        if (doNotRate)
            return;

        string title = TranslationManager.GetTranslation("@Misc_RateUsTitle");
        string message = TranslationManager.GetTranslation("@Misc_RateUs");
        string no_tx = TranslationManager.GetTranslation("@Misc_RateUs_No");
        string late_tx = TranslationManager.GetTranslation("@Misc_RateUs_Later");
        string yes_tx = TranslationManager.GetTranslation("@Misc_RateUs_Yes");

        // Each call that passes the checks creates a new popup and subscribes to that popup only.
        AndroidRateUsPopUp rateUsPopUp = AndroidRateUsPopUp.Create(title, message, "market://details?id=net.telmetec.bacteria", yes_tx, late_tx, no_tx);
        rateUsPopUp.ActionComplete += onRatePopUpClose;
    }

    /// <summary>
    /// The iOS and Android overloads apply the same rules to their own result enums; any other
    /// result changes nothing.
    /// </summary>
    private static void onRatePopUpClose(IOSDialogResult result)
    {
        switch (result)
        {
            case IOSDialogResult.RATED:
                doNotRate = true;
                PlayerPrefs.SetInt("DoNotRate", 1);
                Debug.Log("Rate button pressed");
                break;
            case IOSDialogResult.REMIND:
                forgetThisSession = true;
                Debug.Log("Remind button pressed");
                break;
            case IOSDialogResult.DECLINED:
                doNotRate = true;
                PlayerPrefs.SetInt("DoNotRate", 1);
                Debug.Log("Decline button pressed");
                break;
        }
    }

    private static void onRatePopUpClose(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.RATED:
                doNotRate = true;
                PlayerPrefs.SetInt("DoNotRate", 1);
                Debug.Log("Rate button pressed");
                break;
            case AndroidDialogResult.REMIND:
                forgetThisSession = true;
                Debug.Log("Remind button pressed");
                break;
            case AndroidDialogResult.DECLINED:
                doNotRate = true;
                PlayerPrefs.SetInt("DoNotRate", 1);
                Debug.Log("Decline button pressed");
                break;
        }
    }
}
