// Stand-in for Unity's UnityEngine.Camera: a camera that renders nothing but maps between screen, viewport
// and world space (orthographic, or perspective by fieldOfView) from its transform, and decides visibility.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture;

        // The first enabled camera tagged "MainCamera"; else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera c in cameras)
                {
                    if (c.gameObject.tag == "MainCamera") return c;
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        // Enabled cameras on active objects, by depth.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect => pixelWidth / (float)pixelHeight;

        // Half the height of the view, in world units, at the given distance in front of the camera.
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            Vector3 local = new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        // Whether world-space bounds on the given layer fall inside this camera's view volume.
        internal bool Sees(Bounds b, int layer)
        {
            if ((cullingMask & (1 << layer)) == 0) return false;
            Vector3 lo = WorldToViewportPoint(b.min), hi = WorldToViewportPoint(b.max);
            float zMin = Mathf.Min(lo.z, hi.z), zMax = Mathf.Max(lo.z, hi.z);
            if (zMax < nearClipPlane || zMin > farClipPlane) return false;
            return Mathf.Max(lo.x, hi.x) >= 0f && Mathf.Min(lo.x, hi.x) <= 1f && Mathf.Max(lo.y, hi.y) >= 0f && Mathf.Min(lo.y, hi.y) <= 1f;
        }

        // Nothing is drawn here: rendering clears the target texture to the background colour.
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}
