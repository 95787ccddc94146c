/*
 * A singleton shoot button for the second control scheme. A tap passes the current split-shoot
 * point to ClickHandler. It is shown only while SettingsManager.controlsV2 is on, and its
 * horizontal position is mirrored when the controls are swapped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class FeedButton : MonoBehaviour
{
	private static FeedButton instance;
	public static FeedButton Instance { get { return instance; } }
	/// <summary>
	/// Starts as an empty lambda, so Clicked can invoke it before anything is assigned.
	/// </summary>
	public Action<Vector2> ClickHandler = (Vector2 a) => { };


	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		RefreshSwappedPosition(SettingsManager.controlSwap);

		if (!SettingsManager.controlsV2)
		{
			gameObject.SetActive(false);
		}
	}

	public void Clicked()
	{
		Debug.Log("clicked shoot: " + GameBoardBase.GetSplitShootPoint());
		ClickHandler(GameBoardBase.GetSplitShootPoint());
	}

	public static void SetControlV2(bool enabled)
	{
		instance.gameObject.SetActive(enabled);
	}

	public static void RefreshSwappedPosition(bool swapped)
	{
		RectTransform rt = instance.GetComponent<RectTransform>();
		// Unswapped keeps the button on the right (x > 0) and swapped keeps it on the left; for
		// example, x = -150 with swapped false becomes 150.
		if ((rt.anchoredPosition.x < 0 && !swapped) || (rt.anchoredPosition.x > 0 && swapped))
		{
			rt.anchoredPosition = new Vector2(-rt.anchoredPosition.x, rt.anchoredPosition.y);
		}
	}

	internal static void Show()
	{
		instance.gameObject.SetActive(SettingsManager.controlsV2);
	}

	internal static void Hide()
	{
		instance.gameObject.SetActive(false);
	}
}
