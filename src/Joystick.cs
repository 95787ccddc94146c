/*
 * A virtual joystick that turns drags into a direction vector held in static fields for other code
 * to read. OnDrag writes the knob offset into normal, and FixedUpdate maps normal through cam into
 * world-space points. OnEndDrag either keeps the last direction or zeroes it. In floating mode the
 * pad stays invisible until a drag begins, drags come from TouchManager, and OnBeginDrag moves the
 * pad under the finger. The static setters all go through _instance, so Awake must run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Joystick : MonoBehaviour, IEventSystemHandler, IDragHandler, IEndDragHandler
{
	static Joystick _instance;
	public static Joystick Instance { get { return _instance; } }

	/// <summary>
	/// Knob offset in pad units: magnitude 1 is the rim and zero means no input.
	/// </summary>
	public static Vector2 normal = Vector2.zero;
	public static Vector2 worldPoint = Vector2.zero;
	/// <summary>
	/// Keeps the last non-zero direction at unit length, so it is still there after the stick
	/// returns to zero.
	/// </summary>
	public static Vector2 lastNormalizedWorldPoint = Vector2.zero;

	public Camera cam;
	public Camera uiCam;
	public Image Back;
	public Image Knob;
	public RectTransform toucher;
	RectTransform canvasRoot;

	/// <summary>
	/// When set, every release recenters the stick; when clear, a release at magnitude 0.2 or more
	/// keeps the current direction.
	/// </summary>
	bool _handBrake;
	/// <summary>
	/// Back's starting position, which SetFloating restores for the fixed pad.
	/// </summary>
	Vector2 originalPosition;
	bool enableEventsFlag = true;
	
	void Awake()
	{
		_instance = this;
		originalPosition = Back.rectTransform.anchoredPosition;

		RefreshSwappedPosition(SettingsManager.controlSwap);
		SetHandBrake(SettingsManager.handBrake);

		SetFloating(SettingsManager.floatingJoystick);

		canvasRoot = transform.root.GetComponent<RectTransform>();
	}

	void FixedUpdate()
	{
		//Point in world space
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		// Screen.height scales both axes so the mapping is uniform; with normal (0.5, 0) on a
		// 1920x1080 screen the screen point is (1500, 540).
		worldPoint = new Vector2(normal.x, normal.y) * Screen.height + center;
		worldPoint = cam.ScreenToWorldPoint(worldPoint);
		//Direction to moving
		if (normal != Vector2.zero)
		{
			var normalized = normal.normalized;
			lastNormalizedWorldPoint = new Vector2(normalized.x, normalized.y) * Screen.height + center;
			lastNormalizedWorldPoint = cam.ScreenToWorldPoint(lastNormalizedWorldPoint);
		}
	}

	public void EnableEvents(bool enable)
	{
		enableEventsFlag = enable;
	}

	public void OnEndDrag(PointerEventData pointer)
	{
		// Offsets under 0.2 count as letting go, while larger ones keep the player moving unless
		// the hand brake is on.
		if (_handBrake || normal.magnitude < 0.2f)
			ResetToZero();
		
		if (SettingsManager.floatingJoystick)
		{
			Knob.enabled = false;
			Back.enabled = false;
		}

	}

	public static void Reset()
	{
		_instance.ResetToZero();
	}

	public static void Hide()
    {
        _instance.gameObject.SetActive(false);
    }

    public static void Show()
    {
        _instance.gameObject.SetActive(true);
    }

    void ResetToZero()
	{
		Vector2 newPos = Vector2.zero;
		Knob.rectTransform.anchoredPosition = newPos;

		normal = newPos;
		worldPoint = cam.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2)).ToVector2();
	}

	public void OnDrag(PointerEventData pointer)
	{
		if (!enableEventsFlag)
			return;

		Vector3 curPosition = Back.rectTransform.anchoredPosition;
		Rect backRect = Back.rectTransform.rect;

		Vector2 mouseOnUI = ConvertScreenToRect(pointer.position);

		//Recalculate relative to Canvas
		normal.x = (mouseOnUI.x - curPosition.x);
		// mouseOnUI is centred on the canvas, but Back sits in a space whose y runs from 0 to the
		// canvas height (see OnBeginDrag), so half the height is added to y.
		normal.y = (mouseOnUI.y - curPosition.y + canvasRoot.rect.height / 2f);

		// Dividing by 40% of the pad width sets the throw: with a 200-wide pad, a pointer 60 units
		// right gives 0.75, and 120 gives 1.5, which is clamped to 1 and puts the knob at the
		// 100-unit rim.
		normal /= (backRect.width * 0.4f);

		//Trim values
		if (normal.magnitude > 1) normal.Normalize();
		Knob.rectTransform.anchoredPosition = normal * backRect.width / 2;
	}

	public Vector2 ConvertScreenToRect(Vector2 pos)
	{
		Vector2 resultPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot, pos, uiCam, out resultPos);
		return resultPos;
	}

	public static void RefreshSwappedPosition(bool swapped)
	{
		RectTransform rt = _instance.GetComponent<RectTransform>();
		// This is the reverse of the buttons: unswapped keeps the joystick on the left and swapped
		// keeps it on the right, and the toucher is mirrored along with it.
		if ((rt.anchoredPosition.x < 0 && swapped) || (rt.anchoredPosition.x > 0 && !swapped))
		{
			rt.anchoredPosition = new Vector2(-rt.anchoredPosition.x, rt.anchoredPosition.y);
			_instance.toucher.anchoredPosition = new Vector2(-_instance.toucher.anchoredPosition.x, _instance.toucher.anchoredPosition.y);
		}
	}

	public void OnBeginDrag(PointerEventData pointer)
	{
		if (!enableEventsFlag)
			return;

		Knob.enabled = true;
		Back.enabled = true;

		Vector2 mouseOnUI = ConvertScreenToRect(pointer.position); //Inside canvasRoot rect
		mouseOnUI.y += canvasRoot.rect.height / 2; //Inside 0 -> canvasRoot height rect

		//Have to set position to Press point, but also trim it to stay inside the game area
		float minX = -canvasRoot.rect.width / 2 + Back.rectTransform.rect.width / 2;
		float maxX = canvasRoot.rect.width / 2 - Back.rectTransform.rect.width / 2;
		float minY = Back.rectTransform.rect.height / 2;
		float maxY = canvasRoot.rect.height - Back.rectTransform.rect.height / 2;

		mouseOnUI.x = TrimValue(mouseOnUI.x, minX, maxX);
		mouseOnUI.y = TrimValue(mouseOnUI.y, minY, maxY);

		Back.rectTransform.anchoredPosition = mouseOnUI;
	}

	float TrimValue(float v, float min, float max)
	{
		return Mathf.Max(min, Mathf.Min(v, max));
	}


	public static void SetHandBrake(bool handBrake)
	{
		_instance._handBrake = handBrake;
	}

	public static void SetFloating(bool isFloating)
	{
		if (isFloating)
		{
			_instance.Knob.enabled = false;
			_instance.Back.enabled = false;
			_instance.Knob.color = new Color(1, 1, 1, 0.2f);
			_instance.Back.color = new Color(1, 1, 1, 0.2f);
			_instance.toucher.gameObject.SetActive(false);
			// Drags arrive from TouchManager, so the stick can start anywhere rather than only on
			// the toucher, which is deactivated in this mode.
			TouchManager.onBeginDrag += _instance.OnBeginDrag;
			TouchManager.onDrag += _instance.OnDrag;
			TouchManager.onEndDrag += _instance.OnEndDrag;
		}
		else
		{
			_instance.Knob.enabled = true;
			_instance.Back.enabled = true;
			_instance.Knob.color = Color.white;
			_instance.Back.color = Color.white;
			_instance.toucher.gameObject.SetActive(true);
			TouchManager.onBeginDrag -= _instance.OnBeginDrag;
			TouchManager.onDrag -= _instance.OnDrag;
			TouchManager.onEndDrag -= _instance.OnEndDrag;
			// The fixed pad returns to its original spot, mirrored when the controls are swapped.
			if (SettingsManager.controlSwap)
			{
				_instance.Back.rectTransform.anchoredPosition = new Vector2(-_instance.originalPosition.x, _instance.originalPosition.y);
			}
			else
			{
				_instance.Back.rectTransform.anchoredPosition = _instance.originalPosition;
			}
		}
	}
}
