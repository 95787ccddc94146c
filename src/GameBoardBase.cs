/*
 * Holds the board's shared scene objects as a singleton set in Awake: the four borders, the battle
 * camera, the background and the mass materials, which Start indexes by skin. SetBoardSize places
 * the borders. HandleCameraByActor moves and zooms the camera a step toward an actor's cells each
 * time it is called. The static members route input queries and split or shoot subscriptions to
 * the joystick, button, touch and mouse managers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameBoardBase : MonoBehaviour 
{	
	public Camera battleCamera;

	/// <summary>
	/// Assigned in Awake and null before then.
	/// </summary>
	public static GameBoardBase instance;

	public static GameBoardBase Instance
	{
		get {
			return instance;
		}
	}

	void Awake()
	{
		instance = this;


	}
	
	public GameObject LeftBorder;
	public GameObject RightBorder;  //Используются для ограничения движения камеры за пределы поля
	public GameObject TopBorder;
	public GameObject BottomBorder;

	public Material[] foodMaterials;
	public MassMaterial[] massMaterials;
	
	public GameObject background; //Задній фон

	/// <summary>
	/// Filled from massMaterials in Start. Dictionary.Add throws if two entries share a skin, and
	/// looking up a skin with no entry throws KeyNotFoundException.
	/// </summary>
	public Dictionary<MassSkin, Material> massMaterialsCached = new Dictionary<MassSkin, Material>();

	void Start()
	{
		foreach(var mat in massMaterials)
		{
			massMaterialsCached.Add(mat.skin, mat.material);
		}
	}

	/// <summary>
	/// Integer division puts each border at plus or minus half the size: 200 gives ±100, and 201
	/// also gives ±100.
	/// </summary>
	public void SetBoardSize(int boardSize) //задаем размер игрового мира
	{
		LeftBorder.transform.position = new Vector3(-boardSize / 2, 0, 0);
		RightBorder.transform.position = new Vector3(boardSize / 2, 0, 0);
		TopBorder.transform.position = new Vector3(0, boardSize / 2, 0);
		BottomBorder.transform.position = new Vector3(0, -boardSize / 2, 0);
	}

	/// <summary>
	/// Builds a temporary actor from the given cells, so the camera can frame any set of cells and
	/// not only a registered player.
	/// </summary>
	public void HandleCameraByActor(ICollection<CellController> cellList) //F0 подстраиваем камеру по всем клеткам
	{
		BacteriaActor actor = new BacteriaActor();
		foreach(CellController c in cellList)
		{
			actor.AddCell(c);
		}
		actor.RefreshRadius();
		HandleCameraByActor(actor);
	}

	public void HandleCameraByActor(BacteriaActor actor) //F1 подстраиваем камеру по BacteriaActor
	{
		// An empty actor leaves the camera where it is.
		if(actor.Count == 0)
		{
			return;
		}

		Vector3 massCenter = actor.MassCenter();
		// Keeps the camera's own depth, so the lerp below moves it only in x and y.
		massCenter.z = battleCamera.transform.position.z;

		actor.RefreshRadius();

		// Sets a zoom floor that grows with the summed radius: a sum of 10 gives 17 + 15 = 32. The
		// camera uses whichever is larger, this or the farthest-cell distance.
		float radiusDefined = 17 + actor.SumRadius * 1.5f;

		float aliveMaxDistance = actor.MyMaxDistance(massCenter) * 1.1f + actor.MaxRadius;
		// Each call covers Time.deltaTime × 3 of the remaining gap in size and × 4 in position.
		// Calling it every frame therefore eases toward the target rather than snapping to it.
		battleCamera.orthographicSize = Mathf.Lerp(battleCamera.orthographicSize, Mathf.Max(radiusDefined, aliveMaxDistance), Time.deltaTime * 3);
		battleCamera.transform.position = Vector3.Lerp(battleCamera.transform.position, massCenter, Time.deltaTime * 4);

		// The background follows at 1/25 of the camera position and keeps its own depth.
		background.transform.position = new Vector3(battleCamera.transform.position.x / 25, battleCamera.transform.position.y / 25, background.transform.position.z);
	}

	public static Vector2 GetCursorNormal()
	{
		return Joystick.normal;
	}

	public static Vector2 GetSplitShootPoint()
	{
		return Joystick.lastNormalizedWorldPoint;
	}

	public static Vector2 GetMovePoint()
	{
		return Joystick.worldPoint;
	}

	public static Vector2 GetCursorWorldPosition()
	{
		// Uses the joystick or the touch manager as the source, depending on
		// SettingsManager.controlsV2.
		if (SettingsManager.controlsV2) 
		{
			return Joystick.worldPoint;
		}
		else
		{
			return TouchManager.worldPoint;
		}
	}

	public static void EnableJoystickEvents(bool enable)
	{
		Joystick.Instance.EnableEvents(enable);
	}

	public static void EnableSplitEvents(bool enable)
	{
		SplitButton.Instance.EnableSplitEvents(enable);
		MouseInputManager.Instance.EnableSplitEvents(enable);
	}

	public static void EnableShootEvents(bool enable)
	{
		MouseInputManager.Instance.EnableShootEvents (enable);
	}

	/// <summary>
	/// Subscribes one delegate to all three sources. The matching Remove method must be passed the
	/// same delegate instance to detach it.
	/// </summary>
	public static void AddSplitClickHandler(Action<Vector2> act)
	{
		SplitButton.Instance.SplitHandler += act;
		TouchManager.Instance.OnDoubleClickSplit += act;
		MouseInputManager.Instance.SplitHandler += act;
	}

	public static void RemoveSplitClickHandler(Action<Vector2> act)
	{
		SplitButton.Instance.SplitHandler -= act;
		TouchManager.Instance.OnDoubleClickSplit -= act;
		MouseInputManager.Instance.SplitHandler -= act;
	}


	public static void AddShootClickHandler(Action<Vector2> act)
	{
		FeedButton.Instance.ClickHandler += act;
		TouchManager.Instance.OnDoubleClickShoot += act;
		MouseInputManager.Instance.ShootHandler += act;
	}

	public static void RemoveShootClickHandler(Action<Vector2> act)
	{
		FeedButton.Instance.ClickHandler -= act;
		TouchManager.Instance.OnDoubleClickShoot -= act;
		MouseInputManager.Instance.ShootHandler -= act;
	}
}
