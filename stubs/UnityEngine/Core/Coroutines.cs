// Stand-in for Unity's coroutines and yield instructions (null, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, nested Coroutine/IEnumerator, CustomYieldInstruction such as WWW) and for
// MonoBehaviour.Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Nested, Custom }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal float until;
        internal CustomYieldInstruction custom;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner && match(co))
                {
                    co.done = true;
                }
            }
            running.RemoveAll(co => co.done);
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                object cur;
                try
                {
                    if (!co.routine.MoveNext())
                    {
                        Finish(co);
                        return;
                    }
                    cur = co.routine.Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction))
                {
                    cur = Start(co.owner, nested, null);
                }
                if (cur is Coroutine inner)
                {
                    if (inner.done)
                    {
                        continue;
                    }
                    co.wait = Coroutine.Wait.Nested;
                    inner.waiters.Add(co);
                }
                else if (cur is WaitForSeconds ws)
                {
                    co.wait = Coroutine.Wait.Seconds;
                    co.until = Time.time + ws.seconds;
                }
                else if (cur is WaitForEndOfFrame)
                {
                    co.wait = Coroutine.Wait.EndOfFrame;
                }
                else if (cur is WaitForFixedUpdate)
                {
                    co.wait = Coroutine.Wait.Fixed;
                }
                else if (cur is CustomYieldInstruction cy)
                {
                    co.wait = Coroutine.Wait.Custom;
                    co.custom = cy;
                }
                else
                {
                    co.wait = Coroutine.Wait.NextFrame;
                }
                co.frame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
            foreach (Coroutine w in co.waiters)
            {
                Step(w);
            }
            co.waiters.Clear();
        }

        static bool Ready(Coroutine co, Coroutine.Wait phase)
        {
            if (co.done || !Object.Alive(co.owner))
            {
                return false;
            }
            switch (co.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return phase == Coroutine.Wait.NextFrame && co.frame < Time.frameCount;
                case Coroutine.Wait.Seconds:
                    // Unlike the NextFrame and Custom cases, this case has no frame check, so a
                    // wait of zero or less can end in the same frame's pass. Unity's
                    // WaitForSeconds always waits at least until the next frame.
                    return phase == Coroutine.Wait.NextFrame && Time.time >= co.until;
                case Coroutine.Wait.Custom:
                    if (phase != Coroutine.Wait.NextFrame || co.frame >= Time.frameCount)
                    {
                        return false;
                    }
                    try
                    {
                        return !co.custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        return true;
                    }
                default:
                    return co.wait == phase;
            }
        }

        // phase NextFrame: the pass after Update; EndOfFrame and Fixed: their own passes.
        internal static void Run(Coroutine.Wait phase)
        {
            running.RemoveAll(co => co.done || !Object.Alive(co.owner));
            foreach (Coroutine co in running.ToArray())
            {
                if (Ready(co, phase))
                {
                    Step(co);
                }
            }
        }
    }

    static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal float repeat;
            internal bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
            {
                if (e.owner == (object)owner && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static bool Has(MonoBehaviour owner, string method)
        {
            return entries.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        // Invokes keep running while the owner is disabled or inactive, and end when it is destroyed.
        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || !Object.Alive(e.owner))
                {
                    entries.Remove(e);
                    continue;
                }
                if (Time.time < e.time)
                {
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.time += e.repeat;
                }
                else
                {
                    entries.Remove(e);
                }
                if (!Messages.Send(e.owner, e.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }
    }
}
