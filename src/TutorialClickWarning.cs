/*
 * Shows a UI marker at the screen spot matching a board world position, then fades it out and
 * hides it. Awake registers the component as the static Instance and caches its Graphic, its
 * starting colour and the root RectTransform. Show maps the point through the board camera into
 * the root canvas, then starts a 0.6 s tween to a transparent colour whose completion calls Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialClickWarning : MonoBehaviour {
	private static TutorialClickWarning instance;
	public Camera uiCam;
	private Color baseColor;
	private Graphic graphicComponent;
	private RectTransform canvasRoot;

	public static TutorialClickWarning Instance {
		get {
			return instance;
		}
	}

	 void Awake() {
		TutorialClickWarning.instance = this;
		this.graphicComponent = base.GetComponent<Graphic>();
		this.baseColor = this.graphicComponent.color;
		this.canvasRoot = base.transform.root.GetComponent<RectTransform>();
	}

	public void Hide() {
		base.gameObject.SetActive(false);
	}

	public void Show(Vector3 worldPosition) {
		base.gameObject.SetActive(true);
		LightTween lightTween = base.gameObject.GetComponent<LightTween>();
		if (lightTween != null) {
			// A tween left over from an earlier Show is removed, so each call restarts the fade
			// from full colour.
			Destroy(lightTween);
		}
		Color fadedColor = this.baseColor;
		fadedColor.a = 0f;
		Vector2 screenPoint = TouchManager.Instance.BoardCamera.WorldToScreenPoint(worldPosition);
		Debug.Log("Warn: " + worldPosition + " " + screenPoint);
		base.GetComponent<RectTransform>().anchoredPosition = this.ConvertScreenToRect(screenPoint);
		this.graphicComponent.color = this.baseColor;
		System.Action completeAction = delegate {
			this.Hide();
		};
		LightTween.ColorTo(base.gameObject, LightTween.Hash("color", fadedColor, "time", 0.6f, "colortype", LightTween.ColorType.graphic, "completeaction", completeAction));
	}

	private Vector2 ConvertScreenToRect(Vector2 pos) {
		Vector2 ret;
		// The result is local to the root rect and is used as the marker's anchoredPosition.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRoot, pos, uiCam, out ret);
		return ret;
	}
}
