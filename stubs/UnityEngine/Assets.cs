// Plain stand-in for the Unity engine (UnityEngine): assets. A prefab is a JSON file (a GameObject tree, each
// object's components by type name with their public field values, references inside the prefab by relative path);
// Resources.Load reads Assets/Resources, an AssetBundle file is a JSON object of named prefabs. The loader knows no
// project class: component types are found by name among the loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from JSON and text files under the data folder in place of Unity's asset
    /// pipeline. Resources.Load caches each path it has loaded and reads new paths through
    /// LoadFile, which tries path.prefab, then path.asset, then the .txt, .bytes and .json files.
    /// AssetBundle keeps the JSON entries of a bundle file and builds each named object on its
    /// first Load. Prefab turns that JSON into objects: it builds the GameObject tree and marks
    /// each object as an asset, adds components found by type name, and sets their fields and
    /// properties by reflection. It sets references given as paths only after the whole tree
    /// exists.
    /// </summary>
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done, with progress 1, unlike Unity, where an AsyncOperation reports the real
        /// state of the running operation.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root { get { return Path.Combine(Engine.DataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// path.prefab is a GameObject, path.asset an asset object ({"type": ..., fields}), path.txt / .bytes /
        /// .json a TextAsset. Missing files give null, as in Unity.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!cache.TryGetValue(path, out Object asset) || asset == null)
            {
                asset = LoadFile(Path.Combine(Root, path));
                if (asset != null) cache[path] = asset;
            }
            // Only the first file found for a path is read, prefab before asset before text, so
            // Load(path, typeof(TextAsset)) gives null when a prefab shares the path, unlike
            // Unity, which returns the asset of the requested type among those at the path.
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        internal static Object LoadFile(string basePath)
        {
            string name = Path.GetFileName(basePath);
            if (File.Exists(basePath + ".prefab"))
                return Prefab.Read(JsonDocument.Parse(File.ReadAllText(basePath + ".prefab")).RootElement, name);
            if (File.Exists(basePath + ".asset"))
                return Prefab.ReadAsset(JsonDocument.Parse(File.ReadAllText(basePath + ".asset")).RootElement, name);
            foreach (string ext in new[] { ".txt", ".bytes", ".json" })
                if (File.Exists(basePath + ext))
                    return new TextAsset { name = name, data = File.ReadAllBytes(basePath + ext) };
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(cache))
                if (ReferenceEquals(p.Value, assetToUnload)) cache.Remove(p.Key);
        }

        /// <summary>
        /// Frees nothing and returns an operation that is already done, unlike Unity, which unloads
        /// the assets nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { cache.Clear(); }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, JsonElement> entries = new Dictionary<string, JsonElement>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A bundle file: {"name": prefab-or-asset, ...}.</summary>
        internal static AssetBundle FromBytes(byte[] bytes)
        {
            try
            {
                AssetBundle b = new AssetBundle();
                foreach (JsonProperty p in JsonDocument.Parse(bytes).RootElement.EnumerateObject()) b.entries[p.Name] = p.Value.Clone();
                return b;
            }
            catch (JsonException) { return null; }
        }

        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            if (!loaded.TryGetValue(name, out Object o))
            {
                if (!entries.TryGetValue(name, out JsonElement e)) return null;
                o = e.TryGetProperty("type", out _) && !e.TryGetProperty("components", out _) ? Prefab.ReadAsset(e, name) : Prefab.Read(e, name);
                loaded[name] = o;
            }
            return type.IsInstanceOfType(o) ? o : null;
        }

        public bool Contains(string name) { return entries.ContainsKey(name); }

        /// <summary>
        /// The entries stay, so Load still works after Unload, unlike Unity, where an unloaded
        /// bundle can load nothing more.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) o.destroyed = true;
            loaded.Clear();
        }
    }

    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t == null)
                    try { foreach (Type k in a.GetTypes()) if (k.Name == name && typeof(Object).IsAssignableFrom(k)) { t = k; break; } }
                    catch (ReflectionTypeLoadException) { }
                if (t != null && typeof(Object).IsAssignableFrom(t)) { found = t; break; }
            }
            if (found == null) throw new InvalidDataException("prefab names an unknown type: " + name);
            types[name] = found;
            return found;
        }

        /// <summary>Reads an asset GameObject: it gets no messages until it is instantiated.</summary>
        internal static GameObject Read(JsonElement root, string name)
        {
            List<Action<GameObject>> links = new List<Action<GameObject>>();
            GameObject go = ReadObject(root, null, links);
            go.name = name;
            foreach (Action<GameObject> link in links) link(go);
            return go;
        }

        static GameObject ReadObject(JsonElement e, Transform parent, List<Action<GameObject>> links)
        {
            GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", false);
            go.isAsset = true;
            if (e.TryGetProperty("active", out JsonElement active)) go.activeSelfValue = active.GetBoolean();
            // A child is on its parent's layer unless it names its own.
            if (e.TryGetProperty("layer", out JsonElement layer))
                go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            else if (parent != null) go.layer = parent.gameObject.layer;
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = (Vector3)Value(pos, typeof(Vector3), null, links);
            if (e.TryGetProperty("rotation", out JsonElement rot)) go.transform.localRotation = Quaternion.Euler((Vector3)Value(rot, typeof(Vector3), null, links));
            if (e.TryGetProperty("scale", out JsonElement scale)) go.transform.localScale = (Vector3)Value(scale, typeof(Vector3), null, links);
            if (parent != null) go.transform.AttachLocal(parent);
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    Component c = go.AddComponent(FindType(ce.GetProperty("type").GetString()));
                    foreach (JsonProperty p in ce.EnumerateObject())
                        if (p.Name == "enabled" && c is Behaviour b) b.enabledValue = p.Value.GetBoolean();
                        else if (p.Name != "type") SetMember(c, p.Name, p.Value, go, links);
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement ch in children.EnumerateArray()) ReadObject(ch, go.transform, links);
            return go;
        }

        internal static Object ReadAsset(JsonElement e, string name)
        {
            Object o = (Object)Activator.CreateInstance(FindType(e.GetProperty("type").GetString()), true);
            o.name = name;
            Fill(o, e, null, new List<Action<GameObject>>(), true);
            return o;
        }

        static void Fill(object target, JsonElement e, GameObject owner, List<Action<GameObject>> links, bool typed)
        {
            foreach (JsonProperty p in e.EnumerateObject())
                if (!typed || p.Name != "type") SetMember(target, p.Name, p.Value, owner, links);
        }

        static void SetMember(object target, string member, JsonElement value, GameObject owner, List<Action<GameObject>> links)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    Assign(value, f.FieldType, owner, links, v => f.SetValue(target, v));
                    return;
                }
                PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    Assign(value, p.PropertyType, owner, links, v => p.SetValue(target, v));
                    return;
                }
            }
            throw new InvalidDataException(target.GetType().Name + " has no member " + member);
        }

        /// <summary>References (a path from the prefab's root, "" for the root) are set once the whole tree exists.</summary>
        static void Assign(JsonElement value, Type type, GameObject owner, List<Action<GameObject>> links, Action<object> set)
        {
            if (IsReference(type) && value.ValueKind == JsonValueKind.String)
                links.Add(root => set(Resolve(root, value.GetString(), type)));
            else if (IsList(type, out Type element) && IsReference(element) && value.ValueKind == JsonValueKind.Array)
            {
                string[] paths = new string[value.GetArrayLength()];
                int i = 0;
                foreach (JsonElement p in value.EnumerateArray()) paths[i++] = p.GetString();
                links.Add(root => {
                    IList list = MakeList(type, element, paths.Length);
                    for (int k = 0; k < paths.Length; k++) Put(list, k, Resolve(root, paths[k], element), type.IsArray);
                    set(list);
                });
            }
            else set(Value(value, type, owner, links));
        }

        static bool IsReference(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        static bool IsList(Type t, out Type element)
        {
            element = t.IsArray ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null;
        }

        static IList MakeList(Type type, Type element, int n)
        {
            return type.IsArray ? (IList)Array.CreateInstance(element, n) : (IList)Activator.CreateInstance(type);
        }

        static void Put(IList list, int i, object v, bool array)
        {
            if (array) list[i] = v; else list.Add(v);
        }

        static object Resolve(GameObject root, string path, Type type)
        {
            Transform t = path == "" || path == "." ? root.transform : root.transform.Find(path);
            if (t == null) throw new InvalidDataException("prefab " + root.name + " has no object at " + path);
            if (type == typeof(GameObject)) return t.gameObject;
            Component c = t.gameObject.GetComponent(type);
            if (c == null) throw new InvalidDataException("prefab " + root.name + ": " + path + " has no " + type.Name);
            return c;
        }

        static object Value(JsonElement v, Type type, GameObject owner, List<Action<GameObject>> links)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type);
            if (IsList(type, out Type element))
            {
                IList list = MakeList(type, element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray()) Put(list, i++, Value(e, element, owner, links), type.IsArray);
                return list;
            }
            if (type.IsValueType && v.ValueKind == JsonValueKind.Array)
            {
                // A vector, quaternion or colour: the numbers fill the struct's float fields in order.
                object s = Activator.CreateInstance(type);
                FieldInfo[] fs = Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public), f => f.FieldType == typeof(float) || f.FieldType == typeof(byte));
                int i = 0;
                foreach (JsonElement n in v.EnumerateArray()) if (i < fs.Length) { fs[i].SetValue(s, Convert.ChangeType(n.GetDouble(), fs[i].FieldType)); i++; }
                return s;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                bool typed = typeof(Object).IsAssignableFrom(type) && v.TryGetProperty("type", out _);
                object o = Activator.CreateInstance(typed ? FindType(v.GetProperty("type").GetString()) : type, true);
                Fill(o, v, owner, links, typed);
                return o;
            }
            throw new InvalidDataException("cannot read " + v + " as " + type.Name);
        }
    }
}
