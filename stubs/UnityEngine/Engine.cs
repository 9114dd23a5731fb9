// Plain stand-in for the Unity engine (UnityEngine): the host side. Engine runs the frame loop with simulated
// time (one fixed step per frame), dispatches the MonoBehaviour messages by reflection and holds the data folders.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Simulated seconds per frame (InitBehaviour asks for 30 frames a second).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>The project's Assets folder: Resources/ and LocalResource.bundle/ live under it.</summary>
        public static string DataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        /// <summary>Writable folder for PlayerPrefs and downloads (Application.persistentDataPath).</summary>
        public static string PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), ".persistent");

        /// <summary>Called once per frame; the trigger checks of Physics run here.</summary>
        public static event Action FixedStep = Physics.StepTriggers;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static readonly List<Behaviour> ticking = new List<Behaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();

        public static int frameCount { get; private set; }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            for (int i = 0; i < go.transform.childCount; i++) Register(go.transform.GetChild(i).gameObject);
        }

        internal static void Track(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static List<GameObject> SceneObjects()
        {
            objects.RemoveAll(o => o.destroyed);
            return new List<GameObject>(objects);
        }

        /// <summary>Every live scene object that has no parent.</summary>
        public static List<GameObject> Roots()
        {
            return SceneObjects().FindAll(o => o.transform.parent == null);
        }

        /// <summary>Runs the action at the start of the next frame, on the loop's thread (plugin callbacks).</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        /// <summary>One frame: posted calls, fixed step, Start, Update, coroutines, animation, LateUpdate, destroys.</summary>
        public static void Step()
        {
            frameCount++;
            Time.Advance(FrameStep);
            while (posted.TryDequeue(out Action a)) Guard(a);

            // Exactly one fixed step runs per frame, and no behaviour is ever sent FixedUpdate.
            // Unity calls FixedUpdate as many times as fixedDeltaTime fits into the time that has
            // passed.
            Action fixedStep = FixedStep;
            if (fixedStep != null) Guard(fixedStep);
            Scheduler.ResumeFixed();

            List<MonoBehaviour> snapshot = Live();
            foreach (MonoBehaviour mb in snapshot)
                if (!mb.started && Runs(mb)) { mb.started = true; Invoke(mb, "Start"); }
            foreach (MonoBehaviour mb in snapshot)
                if (mb.started && Runs(mb)) Invoke(mb, "Update");

            Scheduler.ResumeFrame();

            ticking.RemoveAll(b => b.destroyed);
            foreach (Behaviour b in ticking.ToArray())
                if (b.gameObject != null && !b.gameObject.isAsset && b.isActiveAndEnabled) Guard(() => ((ITick)b).Tick(Time.deltaTime));

            foreach (MonoBehaviour mb in snapshot)
                if (mb.started && Runs(mb)) Invoke(mb, "LateUpdate");

            EndOfFrame();
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Step();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabledValue && mb.gameObjectValue.activeInHierarchy;
        }

        static List<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return new List<MonoBehaviour>(behaviours);
        }

        static void EndOfFrame()
        {
            List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                for (int i = go.transform.childCount - 1; i >= 0; i--) DestroyNow(go.transform.GetChild(i).gameObject);
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
                go.transform.Detach();
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.OnDestroyObject();
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken && !mb.gameObject.isAsset)
            {
                if (active && mb.enabledValue) Invoke(mb, "OnDisable");
                Scheduler.StopAll(mb);
                Invoke(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Live()) if (mb.awoken) Invoke(mb, "OnApplicationQuit");
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.awoken) InvokeWith(mb, "OnApplicationPause", paused);
        }

        /// <summary>Drops every object, coroutine and cached asset, and starts time and the random numbers again (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            foreach (ScriptableObject so in scriptables) so.destroyed = true;
            scriptables.Clear();
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            ticking.Clear();
            while (posted.TryDequeue(out _)) { }
            Scheduler.Clear();
            Physics.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Input.Clear();
            Time.Reset();
            Random.InitState(0);
            frameCount = 0;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
                methods[type] = byName = new Dictionary<string, MethodInfo>();
            if (byName.TryGetValue(name, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
            byName[name] = found;
            return found;
        }

        /// <summary>Calls a message method (any visibility, base classes included); exceptions are logged.</summary>
        internal static void Invoke(object target, string name) { InvokeWith(target, name, null); }

        internal static bool InvokeWith(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            Call(target, m, value);
            return true;
        }

        internal static object CallForResult(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Call(target, m, value);
        }

        static object Call(object target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(m.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>An engine component that advances with time (animation, delayed audio).</summary>
    internal interface ITick
    {
        void Tick(float deltaTime);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Grows by the simulated step in Advance, not by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// The loop here never reads this value, since fixed steps follow FrameStep at one per
        /// frame.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return Engine.frameCount; } }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
