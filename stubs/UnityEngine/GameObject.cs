// Plain stand-in for the Unity engine (UnityEngine): GameObject, with Unity's activation and message timing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || destroyed) return false;
                Transform p = transformValue.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here,
        /// while Unity reports an undefined tag as an error.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            if (before != activeInHierarchy) Propagate(value);
        }

        /// <summary>Awake (first time) and OnEnable, or OnDisable and coroutine stop, over the subtree that changed.</summary>
        internal void Propagate(bool nowActive)
        {
            if (isAsset) return;
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed) continue;
                if (nowActive) c.Wake();
                else c.Sleep();
            }
            for (int i = 0; i < transformValue.childCount; i++)
            {
                GameObject child = transformValue.GetChild(i).gameObject;
                if (child.activeSelfValue) child.Propagate(nowActive);
            }
        }

        internal void WakeTree()
        {
            if (activeInHierarchy) Propagate(true);
        }

        internal Component CreateComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            components.Add(c);
            if (!isAsset && c is MonoBehaviour mb && !destroyed) Engine.Track(mb);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                if (rc.type != null && GetComponent(rc.type) == null) AddComponent(rc.type);
            }
            Component c = CreateComponent(componentType);
            if (activeInHierarchy && !isAsset) c.Wake();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            for (int i = 0; i < transformValue.childCount; i++)
                transformValue.GetChild(i).gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Every ancestor is searched here, inactive ones included, while Unity's
            // GetComponentInParent() by default returns only components on active GameObjects.
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>Calls the method on every MonoBehaviour of this object that has it, disabled ones included.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // This loop runs even when this object is inactive in the hierarchy, unlike Unity,
            // where messages are not sent to inactive objects.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && Engine.InvokeWith(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        /// <summary>An active scene object by name, or by path with '/'.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string trimmed = name.TrimStart('/');
                    if (go.transform.parent == null || !name.StartsWith("/"))
                        if (Path(go).EndsWith("/" + trimmed) || Path(go) == trimmed) return go;
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        internal static string Path(GameObject go)
        {
            return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined simply gives null here, while Unity throws a
            // UnityException for an undefined tag.
            foreach (GameObject go in Engine.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

    }
}
