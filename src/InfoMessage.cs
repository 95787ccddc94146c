/*
 * Shows a temporary message through one static instance that fades in, then fades out after eight
 * seconds and is disabled one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoMessage : MonoBehaviour
{
    public static InfoMessage instance;
    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void SetText(string text)
    {
        // Cancelling any pending hide first gives each new message its full eight seconds.
        CancelInvoke();
        gameObject.SetActive(true);
        GetComponent<Text>().CrossFadeAlpha(1f, .9f, true);
        GetComponent<Text>().text = text;
        Invoke("HideText", 8);
    }

    void HideText()
    {
        GetComponent<Text>().CrossFadeAlpha(0f, .9f, true);
        Invoke("DisableText", 1f);
    }

    void DisableText()
    {
        gameObject.SetActive(false);
    }
}
