/*
 * Passes its language id to SettingsPopup.SelectLanguage when clicked.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    public int langId;
    public void Click()
    {
        SettingsPopup.SelectLanguage(langId);
    }
}
