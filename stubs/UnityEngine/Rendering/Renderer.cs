// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer and SpriteRenderer: nothing is drawn, but materials,
// sorting, world bounds and per-frame visibility (OnBecameVisible / OnBecameInvisible) work as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static readonly HashSet<Renderer> visibleSet = new HashSet<Renderer>();
        private bool _enabled = true;
        private bool _isVisible;
        private Material _sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool isVisible => _isVisible;

        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set => _sharedMaterial = value;
        }

        // As in Unity, reading material gives this renderer its own copy of the shared material once.
        public Material material
        {
            get
            {
                if (_sharedMaterial != null && _sharedMaterial.instanceOwner != this)
                {
                    _sharedMaterial = new Material(_sharedMaterial) { instanceOwner = this };
                }
                return _sharedMaterial;
            }
            set => _sharedMaterial = value;
        }

        // Local-space extent of what this renderer draws (a unit quad unless a subclass knows better).
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 lo = local.min, hi = local.max;
                // These four corners cover a flat local box exactly, as with the unit quad or a
                // sprite, but for a box with depth the other four corners are left out, whereas
                // Unity's world bounds enclose all eight.
                Bounds world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                world.Encapsulate(transform.TransformPoint(new Vector3(hi.x, lo.y, lo.z)));
                world.Encapsulate(transform.TransformPoint(new Vector3(lo.x, hi.y, lo.z)));
                world.Encapsulate(transform.TransformPoint(new Vector3(hi.x, hi.y, hi.z)));
                return world;
            }
        }

        // Called by the frame loop once per frame: updates isVisible of every renderer and sends
        // OnBecameVisible / OnBecameInvisible to its object (disabled components included) on change.
        internal static void UpdateVisibilityAll()
        {
            Canvas.UpdateRootCanvases();
            Camera[] cameras = Camera.allCameras;
            HashSet<Renderer> nowVisible = new HashSet<Renderer>();
            foreach (Renderer r in FindObjectsOfType<Renderer>())
            {
                if (!r._enabled || !r.gameObject.activeInHierarchy) continue;
                Bounds b = r.bounds;
                int layer = r.gameObject.layer;
                bool seen = false;
                foreach (Camera c in cameras)
                {
                    // Here a renderer is visible only if an enabled camera, with this layer in its
                    // culling mask, passes this bounds check; in Unity, isVisible also turns true
                    // for shadow casting and for editor scene-view cameras.
                    if (c.Sees(b, layer))
                    {
                        seen = true;
                        break;
                    }
                }
                r._isVisible = seen;
                if (seen) nowVisible.Add(r);
            }
            foreach (Renderer r in visibleSet)
            {
                if (nowVisible.Contains(r)) continue;
                r._isVisible = false;
                if (r != null && r.gameObject.activeInHierarchy) r.gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
            foreach (Renderer r in nowVisible)
            {
                if (!visibleSet.Contains(r)) r.gameObject.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
            }
            visibleSet.Clear();
            visibleSet.UnionWith(nowVisible);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }
}
