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
		gameObj.AddComponent<GraphicRaycaster>();
	}

	/// <summary>
	/// Raycaster is removed at once, before the Canvas it relies on, since a Canvas is not removed
	/// while a component that requires it is still there.
	/// </summary>
	public static void DeinitOverlay(GameObject gameObj) {
		GraphicRaycaster raycaster = gameObj.GetComponent<GraphicRaycaster>();
		if (raycaster != null) {
			MonoBehaviour.DestroyImmediate(raycaster);
		}
		Canvas canvas = gameObj.GetComponent<Canvas>();
		if (canvas != null) {
			MonoBehaviour.Destroy(canvas);
		}
	}
}
