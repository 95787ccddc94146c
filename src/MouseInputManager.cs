/*
 * Turns mouse and keyboard input into a clamped aim vector and split and shoot events. Update
 * recomputes the static normal each frame and fires the events, while FixedUpdate turns that aim
 * into the world point the events pass on, so handlers receive the point from the latest physics
 * step.
 */
using System;
using UnityEngine;

public class MouseInputManager : MonoBehaviour 
{	
	public static MouseInputManager Instance;
	public static Vector2 normal = Vector3.zero;

	public Camera cam;

	public Action<Vector2> SplitHandler = delegate ( Vector2 a ) {};
	public Action<Vector2> ShootHandler = delegate ( Vector2 a ) {};

	public static Vector2 worldPoint;
	public static Vector2 lastNormalizedWorldPoint;

	private bool spacePressed = false;
	private bool wPressed = false;

	private bool firstClick = false;
	private float clickTimer;
	private float clickDelay = .3f;

	/// <summary>
	/// Static, so EnableSplitEvents and EnableShootEvents affect every instance.
	/// </summary>
	private static bool enableSplitEventsFlag = true;
	private static bool enableShootEventsFlag = true;

	void Awake()
	{
		Instance = this;
	}

	void Update () 
	{
		normal.x = Input.mousePosition.x - Screen.width/2;
		normal.y = Input.mousePosition.y - Screen.height/2;
		// Offset from screen centre in units of a tenth of screen width, then clamped to length 1:
		// on a 1000-pixel-wide screen, a cursor 50 px right of centre gives x = 0.5.
		normal /= Screen.width/10f;

		if (normal.magnitude > 1f)
			normal.Normalize ();
			
		HandleMouseEvents ();

		HandleKeyboardEvents ();
	}

	private void HandleMouseEvents()
	{
		// Check for doubleclick

		if (Input.GetMouseButtonDown (0) == true) 
		{
			// A second left press within clickDelay (0.3 s) of the first counts as a double click
			// and fires a split; the timeout check below drops a lone first click.
			if (firstClick == false) 
			{
				firstClick = true;
				clickTimer = Time.time;
			} 
			else if (firstClick == true)
			{
				firstClick = false;

				if(enableSplitEventsFlag)
					SplitHandler.Invoke (lastNormalizedWorldPoint);
			}
		}

		if (firstClick == true && Time.time - clickTimer > clickDelay) 
		{
			firstClick = false;
		}
			
		if (Input.GetMouseButtonDown (1) == true) 
		{
			if (wPressed == false && enableShootEventsFlag)
				ShootHandler.Invoke (lastNormalizedWorldPoint);

			wPressed = true;
		} 
		else
		{
			wPressed = false;
		}
	}

	private void HandleKeyboardEvents()
	{
		if (Input.GetKeyDown("space") == true) 
		{
			if(spacePressed == false && enableSplitEventsFlag)
				SplitHandler.Invoke (lastNormalizedWorldPoint);

			spacePressed = true;
		} 
		else
		{
			spacePressed = false;
		}

		if (Input.GetKeyDown("w") == true) 
		{
			if(wPressed == false && enableShootEventsFlag)
				ShootHandler.Invoke (lastNormalizedWorldPoint);

			wPressed = true;
		} 
		else
		{
			wPressed = false;
		}
	}

	void FixedUpdate()
	{
		var center = new Vector2 (Screen.width / 2, Screen.height / 2);

		worldPoint = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
		worldPoint = cam.ScreenToWorldPoint(worldPoint).ToVector2 ();

		if (normal != Vector2.zero) 
		{
			var circlePos = normal.normalized;
			// A point one screen height from the centre along the aim direction, converted to
			// world space; left unchanged while the cursor sits exactly at centre.
			lastNormalizedWorldPoint = new Vector2 (circlePos.x, circlePos.y) * Screen.height + center;
			lastNormalizedWorldPoint = cam.ScreenToWorldPoint(lastNormalizedWorldPoint).ToVector2 ();
		}
	}

	public void EnableSplitEvents(bool enable)
	{
		enableSplitEventsFlag = enable;
	}

	public void EnableShootEvents(bool enable)
	{
		enableShootEventsFlag = enable;
	}
}
