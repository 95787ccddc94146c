using UnityEngine;
using UnityEngine.UI;

public class TutorialHelper {
	/// <summary>
	/// Own canvas with overrideSorting lifts the object above other UI; the raycaster keeps it
	/// clickable there.
	/// </summary>
	public static void InitOverlay(GameObject gameObj) {
		Canvas canvas = gameObj.AddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingLayerName = "UI";
		GraphicRaycaster raycaster = gameObj.AddComponent<GraphicRaycaster>();
	}

	/// <summary>
	/// Raycaster is removed before the Canvas it relies on.
	/// </summary>
	public static void DeinitOverlay(GameObject gameObj) {
		GraphicRaycaster raycaster = gameObj.GetComponent<GraphicRaycaster>();
		if (raycaster != null) {
			MonoBehaviour.Destroy(raycaster);
		}
		Canvas canvas = gameObj.GetComponent<Canvas>();
		if (canvas != null) {
			MonoBehaviour.Destroy(canvas);
		}
	}
}
