/*
 * Translates a UI Text or TextMesh on the same object when the object is enabled, and again
 * whenever Refresh is called after a language change. A component is translated only if
 * LocalizationKey is longer than two characters, in which case that key wins, or if its current
 * text starts with "@" and is used as the key. Once a translation is found, the text usually no
 * longer starts with "@", so a later Refresh without LocalizationKey leaves it unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TranslatorHelper : MonoBehaviour {

    public Text TextLabel;
    public TextMesh TextMesh;
    public string LocalizationKey; //if null we use text from TextLabel

    public void Refresh() {
        if (TextLabel != null)
        {
            TranslateText();
        }
        if (TextMesh != null)
        {
            TranslateTextMesh();
        }
    }
    // Use this for initialization
    void OnEnable()
    {        

        // Components are looked up only when none was assigned in the inspector.
        if (TextLabel == null)
        {
            TextLabel = gameObject.GetComponent<Text>();
        }

        
        if (TextMesh == null)
        {
            TextMesh = gameObject.GetComponent<TextMesh>();
        }
       
        

        if (TextLabel != null){
            TranslateText();
        }
        if (TextMesh != null)
        {
            TranslateTextMesh();
        }
    }

    private void TranslateTextMesh()
    {
        if (!TextMesh.text.StartsWith("@"))
        {
            if (LocalizationKey == null || LocalizationKey.Length <= 2)
            {
                return;
            }
        }

        string transText;

        if (LocalizationKey != null && LocalizationKey.Length > 2)
        {
            transText = TranslationManager.GetTranslation(LocalizationKey);
        }
        else
        {
            transText = TranslationManager.GetTranslation(TextMesh.text);
        }

        TextMesh.text = transText;
    }

    private void TranslateText()
    {
        if (!TextLabel.text.StartsWith("@"))
        {
            if (LocalizationKey == null || LocalizationKey.Length <= 2)
            {
                return;
            }
        }
        string transText;

        if (LocalizationKey != null && LocalizationKey.Length > 2)
        {
            transText = TranslationManager.GetTranslation(LocalizationKey);
        }
        else
        {
            transText = TranslationManager.GetTranslation(TextLabel.text);
        }

        

        TextLabel.text = transText;
    }

}
