// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup, RectTransformUtility and UnityEngine.UI.GraphicRaycaster.
// A root Canvas places its RectTransform as Unity does: for ScreenSpaceOverlay (or no camera) one unit is one
// screen pixel with the screen centre at the canvas centre; for ScreenSpaceCamera the canvas fills the camera's
// view at planeDistance. Nothing is drawn or raycast by position; the stand-in player picks objects by name.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        // Called each frame (from Renderer.UpdateVisibilityAll, before visibility is decided).
        internal static void UpdateRootCanvases()
        {
            foreach (Canvas c in FindObjectsOfType<Canvas>())
            {
                if (c.enabled && c.isRootCanvas) c.PlaceRoot();
            }
        }

        private void PlaceRoot()
        {
            Transform t = transform;
            if (renderMode == RenderMode.WorldSpace) return;
            if (renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null)
            {
                Transform cam = worldCamera.transform;
                float worldHeight = (worldCamera.ViewportToWorldPoint(new Vector3(0f, 1f, planeDistance)) - worldCamera.ViewportToWorldPoint(new Vector3(0f, 0f, planeDistance))).magnitude;
                float s = worldHeight / Screen.height;
                t.position = cam.position + cam.rotation * new Vector3(0f, 0f, planeDistance);
                t.rotation = cam.rotation;
                t.localScale = new Vector3(s, s, s);
                return;
            }
            t.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            t.rotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public static class RectTransformUtility
    {
        // The screen point projected onto the rectangle's plane (through cam, or straight for an overlay
        // canvas when cam is null), in the rectangle's local space (relative to its pivot).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                float depth = Vector3.Dot(rect.position - cam.transform.position, cam.transform.rotation * Vector3.forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
