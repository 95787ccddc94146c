// Stand-in for Unity's 2D physics as far as the game uses it: Rigidbody2D velocity moves the body
// each fixed step; overlapping colliders (circle/box, at least one trigger, at least one body)
// get OnTriggerEnter2D / OnTriggerExit2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
        public RigidbodyType2D bodyType;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal Vector2 Center
        {
            get { Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)); return new Vector2(c.x, c.y); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 HalfExtents
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f); }
        }
    }

    public static class Physics2D
    {
        sealed class Body
        {
            internal Collider2D col;
            internal Rigidbody2D rb;
        }

        static Dictionary<long, (Collider2D a, Collider2D b)> touching = new Dictionary<long, (Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Position changes only by velocity times dt, with no gravity, drag or collision
                // response. In Unity, a dynamic body also falls under Physics2D.gravity and is
                // pushed apart from solid colliders.
                if (rb.simulated && rb.bodyType != RigidbodyType2D.Static && (rb.velocity.x != 0f || rb.velocity.y != 0f))
                {
                    Vector3 p = rb.transform.position;
                    rb.transform.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);
                }
            }
            List<Body> bodies = new List<Body>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled)
                {
                    Rigidbody2D rb = c.attachedRigidbody;
                    bodies.Add(new Body { col = c, rb = rb != null && rb.simulated ? rb : null });
                }
            }
            Dictionary<long, (Collider2D, Collider2D)> now = new Dictionary<long, (Collider2D, Collider2D)>();
            for (int i = 0; i < bodies.Count; i++)
            {
                Body a = bodies[i];
                if (a.rb == null)
                {
                    continue;
                }
                for (int j = 0; j < bodies.Count; j++)
                {
                    Body b = bodies[j];
                    if (j == i || (b.rb != null && j < i) || b.rb == a.rb || !(a.col.isTrigger || b.col.isTrigger) || !Overlap(a.col, b.col))
                    {
                        continue;
                    }
                    int ia = a.col.GetInstanceID(), ib = b.col.GetInstanceID();
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    now[key] = (a.col, b.col);
                }
            }
            Dictionary<long, (Collider2D a, Collider2D b)> before = touching;
            touching = now;
            foreach (KeyValuePair<long, (Collider2D a, Collider2D b)> p in before)
            {
                if (!now.ContainsKey(p.Key))
                {
                    Notify(p.Value.a, p.Value.b, "OnTriggerExit2D");
                    Notify(p.Value.b, p.Value.a, "OnTriggerExit2D");
                }
            }
            // Only enter and exit messages come from here. This stub never sends OnTriggerStay2D
            // each step while a pair keeps overlapping, nor any OnCollisionEnter2D,
            // OnCollisionStay2D or OnCollisionExit2D for contact between non-trigger colliders,
            // all of which Unity does.
            foreach (KeyValuePair<long, (Collider2D a, Collider2D b)> p in now)
            {
                if (!before.ContainsKey(p.Key))
                {
                    Notify(p.Value.a, p.Value.b, "OnTriggerEnter2D");
                    Notify(p.Value.b, p.Value.a, "OnTriggerEnter2D");
                }
            }
        }

        // To every component of the collider's object and of its rigidbody's object, enabled or not.
        static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (!self)
            {
                return;
            }
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                targets.Add(rb.gameObject);
            }
            foreach (GameObject go in targets)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed)
                    {
                        Messages.Send(c, message, other);
                    }
                }
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.Center - cb.Center).sqrMagnitude < r * r;
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                Vector2 d = ba.Center - bb.Center, ea = ba.HalfExtents, eb = bb.HalfExtents;
                // Boxes are compared as axis-aligned rectangles in world space, so the object's
                // rotation is ignored. In Unity, a BoxCollider2D turns with its transform.
                return Math.Abs(d.x) < ea.x + eb.x && Math.Abs(d.y) < ea.y + eb.y;
            }
            CircleCollider2D c = a as CircleCollider2D ?? b as CircleCollider2D;
            BoxCollider2D box = a as BoxCollider2D ?? b as BoxCollider2D;
            if (c == null || box == null)
            {
                return false;
            }
            Vector2 cc = c.Center, bc = box.Center, e = box.HalfExtents;
            float dx = cc.x - Math.Max(bc.x - e.x, Math.Min(cc.x, bc.x + e.x));
            float dy = cc.y - Math.Max(bc.y - e.y, Math.Min(cc.y, bc.y + e.y));
            float wr = c.WorldRadius;
            return dx * dx + dy * dy < wr * wr;
        }
    }
}
