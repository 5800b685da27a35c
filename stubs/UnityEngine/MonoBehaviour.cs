// Stand-in for Unity's MonoBehaviour: coroutines, Invoke by name and print, run by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        // Runs the routine to its first yield at once; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return;
            }
            // This returns nothing. Unity's StartCoroutine returns the Coroutine it started.
            Scheduler.Routine r = new Scheduler.Routine { owner = this, body = routine };
            Scheduler.routines.Add(r);
            Scheduler.Step(r);
        }

        public void StartCoroutine(string methodName)
        {
            MethodInfo m = Scheduler.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return;
            }
            StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() { Scheduler.routines.RemoveAll(r => ReferenceEquals(r.owner, this)); }

        public void Invoke(string methodName, float time)
        {
            Scheduler.invokes.Add(new Scheduler.Pending { owner = this, method = methodName, due = Time.time + time });
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    // Pending coroutines and Invokes; EngineHost.Frame resumes them.
    internal static class Scheduler
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;      // null: next frame; WaitForEndOfFrame; WWW: when done
            public int steppedFrame;
        }

        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Pending> invokes = new List<Pending>();

        internal static void Step(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (more) r.wait = r.body.Current;
            else routines.Remove(r);
        }

        // atEndOfFrame: resume routines waiting on WaitForEndOfFrame; else those waiting a frame or on a WWW.
        internal static void Resume(bool atEndOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (atEndOfFrame != (r.wait is WaitForEndOfFrame)) continue;
                // Any other yielded value, such as a nested IEnumerator, resumes the routine next
                // frame. Unity would first run a nested routine to its end.
                if (!atEndOfFrame && r.steppedFrame >= Time.frameCount) continue;
                if (r.wait is WWW www && !www.isDone) continue;
                Step(r);
            }
        }

        internal static void RunDueInvokes()
        {
            foreach (Pending p in invokes.ToArray())
            {
                if (p.due > Time.time) continue;
                invokes.Remove(p);
                if (!p.owner) continue;
                MethodInfo m = FindMethod(p.owner.GetType(), p.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
                else EngineHost.Run(p.owner, m, null);
            }
        }

        // A method of any access level taking argCount parameters, looked up from the most-derived type down.
        internal static MethodInfo FindMethod(Type t, string name, int argCount = 0)
        {
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount) return m;
            return null;
        }
    }
}
