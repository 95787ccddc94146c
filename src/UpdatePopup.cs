/*
 * Static show, close and query for a single update prompt. Awake publishes the instance and hides
 * it, so the static calls need Awake to have run.
 */
using UnityEngine;

public class UpdatePopup : MonoBehaviour
{
	private static UpdatePopup instance;

	private void Awake()
	{
		instance = this;
        Close();
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

    public static void Show()
	{
		instance.gameObject.SetActive(true);
	}

	public static void Close()
	{
		instance.gameObject.SetActive(false);
	}

    public static bool Opened()
    {
        return instance.gameObject.activeSelf;
    }

    public void DoClose()
    {
        gameObject.SetActive(false);
    }

	public void UpdateApp()
	{
		Application.OpenURL("market://details?id=net.example.game");
	}
}
