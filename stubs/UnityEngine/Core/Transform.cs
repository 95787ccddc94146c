// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, sibling order, local/world
// position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform parentTr;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 localScl = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentTr; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTr == null ? this : parentTr.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // A path "a/b" of child names, searched among direct children step by step (inactive ones too).
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                cur = cur.children.Find(c => c.name == part);
                if (cur == null)
                {
                    return null;
                }
            }
            return cur;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr)
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentTr)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself");
                    return;
                }
            }
            Vector3 pos = position, scl = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            Siblings().Remove(this);
            parentTr = p;
            Siblings().Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            Lifecycle.Transition(go, was);
        }

        List<Transform> Siblings()
        {
            return parentTr == null ? Scene.roots : parentTr.children;
        }

        internal void TakeOver(Transform old)
        {
            parentTr = old.parentTr;
            children = old.children;
            localPos = old.localPos;
            localRot = old.localRot;
            localScl = old.localScl;
            foreach (Transform c in children)
            {
                c.parentTr = this;
            }
            List<Transform> sib = Siblings();
            sib[sib.IndexOf(old)] = this;
        }

        public int GetSiblingIndex()
        {
            return Siblings().IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> sib = Siblings();
            sib.Remove(this);
            sib.Insert(Math.Max(0, Math.Min(index, sib.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : Mul(parentTr.rotation, localRot); }
            set { localRot = parentTr == null ? value : Mul(Inverse(parentTr.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTr == null)
                {
                    return localScl;
                }
                Vector3 p = parentTr.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            localRot = Mul(localRot, Quaternion.Euler(eulers.x, eulers.y, eulers.z));
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = Apply(localRot, new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z));
            v = new Vector3(v.x + localPos.x, v.y + localPos.y, v.z + localPos.z);
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            Vector3 v = Apply(Inverse(localRot), new Vector3(l.x - localPos.x, l.y - localPos.y, l.z - localPos.z));
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        static Vector3 Apply(Quaternion q, Vector3 v)
        {
            Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    // anchoredPosition maps onto localPosition x/y; rect is sizeDelta plus the stretched share of the
    // parent rect (a root Canvas covers the screen).
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// This reads and writes localPosition x and y directly. In Unity, anchoredPosition is
        /// measured from the anchor reference point, so the two part ways whenever the anchors are
        /// away from the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 Size()
        {
            RectTransform p = parent as RectTransform;
            if (p == null)
            {
                // A root Canvas here takes the fixed 1280 by 720 of this Screen stub rather than
                // the real screen size.
                return GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height) : sizeDelta;
            }
            Vector2 ps = p.Size();
            return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y);
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}
