/*
 * Animates a pointer image that moves back and forth against one edge of a given UI rect. Awake
 * registers the component as the static Instance. Friction shows it, stops any running tween and
 * reads the world corners of the target and of itself. It then starts one and a half finger sizes
 * beyond the chosen edge's midpoint and ping-pongs, easing in, to half a finger size from that
 * edge over 0.8 s.
 */
using UnityEngine;

public class TutorialFinger : MonoBehaviour {
	private static TutorialFinger instance;

	public static TutorialFinger Instance {
		get {
			return instance;
		}
	}

	 void Awake() {
		TutorialFinger.instance = this;
	}

	public void Hide() {
		base.gameObject.SetActive(false);
	}

	public void Friction(RectTransform rectTransform, Side side) {
		base.gameObject.SetActive(true);
		LightTween.Stop(base.gameObject);
		// GetWorldCorners fills the array as bottom-left, top-left, top-right, bottom-right, and
		// each side's index choice below depends on that order.
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		RectTransform fingerRectTransform = base.GetComponent<RectTransform>();
		Vector3[] fingerCorners = new Vector3[4];
		fingerRectTransform.GetWorldCorners(fingerCorners);
		// The finger's size is measured before this call sets any rotation. For example, with a
		// height of 40, UP starts 60 above the top edge's centre and moves to 20 above it.
		float fingerHeight = Mathf.Abs(fingerCorners[0].y - fingerCorners[1].y);
		float fingerWidth = Mathf.Abs(fingerCorners[0].x - fingerCorners[3].x);
		Vector3 fromPosition = new Vector3();
		Vector3 toPosition = new Vector3();
		if (side == TutorialFinger.Side.UP) {
			Vector3 upLeftCorner = corners[1];
			Vector3 upRightCorner = corners[2];
			Vector3 center = (upRightCorner + upLeftCorner) / 2;
			fromPosition = center + new Vector3(0, (fingerHeight + fingerHeight / 2), 0);
			toPosition = center + new Vector3(0, fingerHeight / 2, 0);
		} else if (side == TutorialFinger.Side.DOWN) {
			Vector3 downLeftCorner = corners[0];
			Vector3 downRightCorner = corners[3];
			Vector3 center = (downLeftCorner + downRightCorner) / 2;
			base.transform.rotation = Quaternion.Euler(0, 0, 180);
			fromPosition = center - new Vector3(0, (fingerHeight + fingerHeight / 2), 0);
			toPosition = center - new Vector3(0, fingerHeight / 2, 0);
		} else if (side == TutorialFinger.Side.RIGHT) {
			Vector3 upRightCorner = corners[2];
			Vector3 downRightCorner = corners[3];
			Vector3 center = (upRightCorner + downRightCorner) / 2;
			base.transform.rotation = Quaternion.Euler(0, 0, -90);
			fromPosition = center + new Vector3((fingerWidth + fingerWidth / 2), 0, 0);
			toPosition = center + new Vector3(fingerWidth / 2, 0, 0);
		} else if (side == TutorialFinger.Side.LEFT) {
			Vector3 downLeftCorner = corners[0];
			Vector3 upLeftCorner = corners[1];
			Vector3 center = (downLeftCorner + upLeftCorner) / 2;
			base.transform.rotation = Quaternion.Euler(0, 0, 90);
			fromPosition = center - new Vector3((fingerWidth + fingerWidth / 2), 0, 0);
			toPosition = center - new Vector3(fingerWidth / 2, 0, 0);
		}
		base.transform.position = fromPosition;
		System.Action completeAction = delegate {
		};
		LightTween.MoveTo(base.gameObject, LightTween.Hash("position", toPosition, "time", 0.8f, "islocal", false, "easetype", LightTween.EaseType.easeInSine, "looptype", LightTween.LoopType.pingPong, "completeaction", completeAction));
	}

	public enum Side {
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
