// Plain stand-in for the Unity engine (UnityEngine): coroutines with Unity's timing. The first step runs inside
// StartCoroutine; null waits a frame, WaitForSeconds scaled time, a Coroutine or IEnumerator waits for that routine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// Nothing checks for this type, so a yielded WaitForEndOfFrame is treated like null and
    /// resumes after the next frame's Update. Unity resumes it at the end of the same frame, after
    /// rendering.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, Routine, Www }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Wait wait;
        internal int frame;
        internal float resumeAt;
        internal WWW www;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.frame = Engine.frameCount;
            if (y is WaitForSeconds w) { c.wait = Coroutine.Wait.Seconds; c.resumeAt = Time.time + w.seconds; }
            else if (y is WaitForFixedUpdate) c.wait = Coroutine.Wait.Fixed;
            else if (y is WWW www) { c.wait = Coroutine.Wait.Www; c.www = www; }
            else if (y is Coroutine child) WaitFor(c, child);
            else if (y is IEnumerator nested) WaitFor(c, Start(c.owner, nested, null));
            else c.wait = Coroutine.Wait.Frame;
        }

        static void WaitFor(Coroutine c, Coroutine child)
        {
            if (child == null || child.done) { c.wait = Coroutine.Wait.Frame; return; }
            c.wait = Coroutine.Wait.Routine;
            child.waiters.Add(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            foreach (Coroutine w in c.waiters.ToArray()) if (!w.done) Advance(w);
        }

        static bool Alive(Coroutine c)
        {
            if (c.done) return false;
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Stop(c); return false; }
            return true;
        }

        internal static void ResumeFixed()
        {
            foreach (Coroutine c in running.ToArray())
                if (Alive(c) && c.wait == Coroutine.Wait.Fixed && c.frame < Engine.frameCount) Advance(c);
        }

        internal static void ResumeFrame()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!Alive(c) || c.frame >= Engine.frameCount) continue;
                if (c.wait == Coroutine.Wait.Frame
                    || (c.wait == Coroutine.Wait.Seconds && Time.time >= c.resumeAt)
                    || (c.wait == Coroutine.Wait.Www && c.www.isDone))
                    Advance(c);
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray()) if (c.owner == owner && c.routine == routine) Stop(c);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in running.ToArray()) if (c.owner == owner && c.methodName == methodName) Stop(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray()) if (ReferenceEquals(c.owner, owner)) Stop(c);
        }

        internal static void Clear() { running.Clear(); }
    }
}
