// Plain stand-in for the Unity engine (UnityEngine): WWW over real HTTP (or a local file), and AndroidJavaClass,
// the bridge to the Java plugins: a Java class is a C# class of the same full name in any loaded assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The request runs on a worker; isDone waits for it, so a WWW finishes within the frame that asks.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task task;
        byte[] data;
        string err;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            task = Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (!address.StartsWith("http://") && !address.StartsWith("https://"))
                {
                    string path = address.StartsWith("file://") ? address.Substring(7) : address;
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else err = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage resp = await client.SendAsync(req))
                {
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        /// <summary>
        /// isDone blocks until the request has finished and never returns false, so progress is
        /// always 1. Unity's WWW returns false while the download runs, never waits, and reports
        /// partial progress.
        /// </summary>
        public bool isDone { get { task.Wait(); return true; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { task.Wait(); return err; } }
        public byte[] bytes { get { task.Wait(); return data ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && error == null) bundle = AssetBundle.FromBytes(bytes);
                return bundle;
            }
        }

        /// <summary>
        /// Does nothing here. Unity's WWW aborts a running request and frees it.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly Type plugin;

        /// <summary>
        /// The arguments are ignored and no instance is made: calls go to the static methods of the
        /// C# type that is found. Unity constructs a Java object with these arguments.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            plugin = Find(className);
            if (plugin == null) Debug.LogError("AndroidJavaClass " + className + ": no plugin on this device");
        }

        static Type Find(string className)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = a.GetType(className, false);
                    if (t != null) return t;
                }
                // Referenced assemblies that nothing has touched yet are not loaded: load them once.
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (AssemblyName n in a.GetReferencedAssemblies())
                        try { Assembly.Load(n); } catch (Exception) { }
            }
            return null;
        }

        object Call(string methodName, object[] args)
        {
            if (plugin == null) return null;
            args = args ?? new object[0];
            foreach (MethodInfo m in plugin.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    try { return m.Invoke(null, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
                }
            Debug.LogError("AndroidJavaClass " + plugin.FullName + " has no method " + methodName + "/" + args.Length);
            return null;
        }

        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object r = Call(methodName, args);
            return r == null ? default(ReturnType) : (ReturnType)r;
        }

        /// <summary>
        /// Does nothing here. Unity releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
