/*
 * A singleton button with two behaviours. Under the classic controls, each tap toggles between
 * mass-shoot and split mode, swaps the sprite and calls ModeSwitchHandler. Under controlsV2 the
 * button stays in split mode, and each tap passes the split-shoot point to SplitHandler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SplitButton : MonoBehaviour
{
	public Sprite SplitSprite;
	public Sprite ShootMassSprite;

	Image img;

	private static SplitButton _instance;
	public static SplitButton Instance { get { return _instance; } }

	public bool IsMassShoot = true;
	bool enableSplitEventsFlag = true;
	bool enableSwitchEventsFlag = true;
	public Action<Vector2> SplitHandler = (Vector2 a) => { };
	public Action ModeSwitchHandler = () => { };
	
	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		img = GetComponent<Image>();
		RefreshSwappedPosition(SettingsManager.controlSwap);
	}

	public void EnableSplitEvents(bool enable)
	{
		enableSplitEventsFlag = enable;
	}

	public void EnableSwitchEvents(bool enable)
	{
		enableSwitchEventsFlag = enable;
	}

	public void SetMassShootMode()
	{
		IsMassShoot = true;
		OnValidate();
	}

	public void SetSplitMode()
	{
		IsMassShoot = false;
		OnValidate();
	}

	public static bool IsSplit()
	{
		return !_instance.IsMassShoot;
	}

	public static void Hide()
	{
		_instance.gameObject.SetActive(false);
	}

	public static void Show()
	{
		_instance.gameObject.SetActive(true);
	}

	public void Clicked()
	{
		// In controlsV2 mode nothing is toggled and enableSwitchEventsFlag is ignored; only
		// enableSplitEventsFlag can block the call.
		if (SettingsManager.controlsV2)
		{
			//nothing
		}
		else
		{
			// A blocked toggle also skips ModeSwitchHandler.
			if (!enableSwitchEventsFlag)
				return;

			IsMassShoot = !IsMassShoot;

			if (IsMassShoot)
				img.sprite = ShootMassSprite;
			else
				img.sprite = SplitSprite;
		}
		if (!SettingsManager.controlsV2)
			ModeSwitchHandler();
		else if (enableSplitEventsFlag)
			SplitHandler(GameBoardBase.GetSplitShootPoint());
	}

	public static void SetControlV2(bool enabled)
	{
		if (!enabled)
			_instance.OnValidate();
		else
		{
			// Switching to V2 forces split mode, while switching back only redraws the sprite for
			// the current IsMassShoot.
			_instance.IsMassShoot = false;
			_instance.img.sprite = _instance.SplitSprite;
		}

	}

	public static void RefreshSwappedPosition(bool swapped)
	{
		RectTransform rt = _instance.GetComponent<RectTransform>();
		if ((rt.anchoredPosition.x < 0 && !swapped) || (rt.anchoredPosition.x > 0 && swapped))
		{
			rt.anchoredPosition = new Vector2(-rt.anchoredPosition.x, rt.anchoredPosition.y);
		}
	}

	/// <summary>
	/// Unity calls this in the editor when fields change. Here it is also called directly to match
	/// the sprite to IsMassShoot, and it fetches img first in case Start has not run yet.
	/// </summary>
	void OnValidate()
	{
		img = GetComponent<Image>();
		if (IsMassShoot)
			img.sprite = ShootMassSprite;
		else
			img.sprite = SplitSprite;
	}
	
}
