// Stand-in for Unity's player loop: the scene hierarchy, script messages found by reflection,
// activation rules, deferred destruction and the per-frame order of callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Scene
    {
        internal static readonly List<Transform> roots = new List<Transform>();

        internal static void AddRoot(Transform t)
        {
            roots.Add(t);
        }

        // Every object, roots in creation order, depth-first by sibling order.
        internal static List<GameObject> AllObjects()
        {
            List<GameObject> res = new List<GameObject>();
            foreach (Transform r in roots.ToArray())
            {
                Walk(r, res);
            }
            return res;
        }

        static void Walk(Transform t, List<GameObject> res)
        {
            res.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray())
            {
                Walk(c, res);
            }
        }

        internal static string PathOf(GameObject go)
        {
            Transform p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        // A plain name, or a path "a/b" that ends the object's hierarchy path.
        internal static bool Matches(GameObject go, string name)
        {
            if (name.IndexOf('/') < 0)
            {
                return go.name == name;
            }
            string path = PathOf(go);
            // A leading slash is dropped, so "/a/b" also matches a deeper object whose path ends
            // in "a/b". In Unity's GameObject.Find, a leading slash means the path must start at a
            // root object.
            name = name.TrimStart('/');
            return path == name || path.EndsWith("/" + name, StringComparison.Ordinal);
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most-derived instance method of that name (any access) taking argCount (0 or 1)
        // parameters, or the other count when none fits exactly.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && n <= 1 && (found == null || n == argCount))
                    {
                        found = m;
                    }
                }
            }
            cache[(type, name, argCount)] = found;
            return found;
        }

        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null)
            {
                return false;
            }
            Call(target, m, arg);
            return true;
        }

        internal static void Call(object target, MethodInfo m, object arg)
        {
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    static class Lifecycle
    {
        // Awake on first activation, then OnEnable when the component is enabled.
        internal static void Activate(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Send(c, "Awake", null);
            }
            if (!c.enabledState && c.SelfEnabled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enabledState = true;
                Messages.Send(c, "OnEnable", null);
            }
        }

        internal static void SetEnabledState(Component c, bool on)
        {
            if (on != c.enabledState)
            {
                c.enabledState = on;
                Messages.Send(c, on ? "OnEnable" : "OnDisable", null);
            }
        }

        internal static void Transition(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                ActivateTree(go);
            }
            else if (wasActive && !now)
            {
                DeactivateTree(go);
            }
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (child.gameObject.activeSelf && child.parent == go.transform)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        // OnDisable for enabled components; coroutines stop (Invokes do not), as in Unity.
        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledState)
                {
                    SetEnabledState(c, false);
                }
                if (c is MonoBehaviour m)
                {
                    m.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    DeactivateTree(child.gameObject);
                }
            }
        }
    }

    // The frame: input edges, Start, FixedUpdate steps with physics, Update, Invokes, coroutines,
    // LateUpdate, renderer visibility, end-of-frame coroutines, deferred destroys.
    static class PlayerLoop
    {
        static readonly List<Component> all = new List<Component>();
        static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static bool quitSent;

        internal static void Register(Component c)
        {
            all.Add(c);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            toDestroy.Add((obj, Time.time + t));
        }

        internal static void RunFrame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            StartPass();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixedStep();
                StartPass();
                Call("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Coroutines.Run(Coroutine.Wait.Fixed);
                Time.EndFixedStep();
            }
            StartPass();
            Call("Update");
            Invokes.Run();
            Coroutines.Run(Coroutine.Wait.NextFrame);
            Call("LateUpdate");
            try
            {
                Renderer.UpdateVisibilityAll();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Coroutines.Run(Coroutine.Wait.EndOfFrame);
            // Objects passed to Destroy with no delay are torn down only here, so they stay alive
            // while the end-of-frame coroutines above run. In Unity, destruction happens after the
            // update loop, before rendering and before WaitForEndOfFrame resumes.
            ProcessDestroys();
        }

        static void StartPass()
        {
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = all[i];
                if (!c.started && c.enabledState && !c.destroyed)
                {
                    c.started = true;
                    Messages.Send(c, "Start", null);
                }
            }
        }

        static void Call(string message)
        {
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = all[i];
                if (c.started && c.enabledState && !c.destroyed)
                {
                    MethodInfo m = Messages.Find(c.GetType(), message, 0);
                    if (m != null)
                    {
                        Messages.Call(c, m, null);
                    }
                }
            }
        }

        static void ProcessDestroys()
        {
            foreach ((Object obj, float time) in toDestroy.ToArray())
            {
                if (time <= Time.time)
                {
                    toDestroy.Remove((obj, time));
                    DestroyNow(obj);
                }
            }
            all.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Lifecycle.DeactivateTree(go);
                }
                Transform p = go.transform.parent;
                (p == null ? Scene.roots : p.children).Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c.enabledState)
                {
                    Lifecycle.SetEnabledState(c, false);
                }
                Finish(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Finish(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c.awoken)
            {
                Messages.Send(c, "OnDestroy", null);
            }
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                m.CancelInvoke();
            }
            c.destroyed = true;
        }

        // Sent once to every live component when the player quits.
        internal static void SendQuit()
        {
            if (quitSent)
            {
                return;
            }
            quitSent = true;
            foreach (Component c in all.ToArray())
            {
                if (!c.destroyed && c.awoken)
                {
                    Messages.Send(c, "OnApplicationQuit", null);
                }
            }
        }
    }
}
