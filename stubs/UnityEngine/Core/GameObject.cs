// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags,
// layers, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] Transform tr;
        [NonSerialized] bool active = true;

        /// <summary>
        /// Any string is accepted as a tag, both when it is set and in CompareTag. Unity throws
        /// when a tag that is not defined is assigned, and CompareTag logs an error for such a tag.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored. Unity accepts only layers 0 to 31 and logs an error for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            tr = rect ? new RectTransform() : new Transform();
            Attach(tr);
            Scene.AddRoot(tr);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Lifecycle.Transition(this, was);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            PlayerLoop.Register(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return null;
            }
            if (type == typeof(RectTransform))
            {
                return tr as RectTransform ?? ReplaceTransform();
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + name + " because such a component is already added.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r != null && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy)
            {
                Lifecycle.Activate(c);
            }
            return c;
        }

        RectTransform ReplaceTransform()
        {
            RectTransform rt = new RectTransform();
            rt.TakeOver(tr);
            components[components.IndexOf(tr)] = rt;
            tr.destroyed = true;
            rt.go = this;
            PlayerLoop.Register(rt);
            tr = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> res = new List<T>();
            Collect(res, false, true);
            return res.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return Array.FindAll(components.ToArray(), type.IsInstanceOfType);
        }

        void Collect<T>(List<T> res, bool recurse, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    res.Add(t);
                }
            }
            if (recurse)
            {
                foreach (Transform child in tr.children)
                {
                    child.gameObject.Collect(res, true, includeInactive);
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> res = new List<T>();
            Collect(res, true, includeInactive);
            return res.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> res = new List<T>();
            for (Transform t = tr; t != null; t = t.parent)
            {
                t.gameObject.Collect(res, false, includeInactive);
            }
            return res.ToArray();
        }

        // Finds an active object by name, or by a path "a/b" matched against the end of its hierarchy path.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Scene.AllObjects())
            {
                if (go.activeInHierarchy && Scene.Matches(go, name))
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls the method (of any access) on every component of this object, enabled or not.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                received |= Messages.Send(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
