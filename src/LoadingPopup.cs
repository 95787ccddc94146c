/*
 * Singleton spinner overlay: Awake registers, centres and hides it, static Show and Hide toggle
 * it, and while active Update spins the image clockwise at 150 degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoadingPopup : MonoBehaviour 
{
	public static LoadingPopup instance;
	public Image toRotate;
	void Awake()
	{
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		gameObject.SetActive(false);
	}
	// Update is called once per frame
	private void Update ()
	{
		toRotate.transform.Rotate(new Vector3(0f, 0f, -150) * Time.deltaTime);
	}

	public static void Show()
	{
		instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.gameObject.SetActive(false);
	}
}
