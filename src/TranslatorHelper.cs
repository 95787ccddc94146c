/*
 * Translates a UI Text or TextMesh on the same object when the object is enabled, and again
 * whenever Refresh is called after a language change. A component is translated only if
 * LocalizationKey is longer than two characters, in which case that key wins, or if its current
 * text starts with "@" and is used as the key. A key taken from a Text's own text is kept, and used
 * again while the label still shows its translation; text that code wrote since is left unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TranslatorHelper : MonoBehaviour {

    public Text TextLabel;
    public TextMesh TextMesh;
    public string LocalizationKey; //if null we use text from TextLabel
    private string textKey, textTranslation; // the key TextLabel's text gave, and its translation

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
        if (textKey != null && TextLabel.text == textTranslation)
        {
            TextLabel.text = textKey;
        }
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
            textKey = TextLabel.text;
            transText = textTranslation = TranslationManager.GetTranslation(TextLabel.text);
        }

        

        TextLabel.text = transText;
    }

}
