// Plain stand-in for the Unity engine (UnityEngine): the engine's own components. Nothing is drawn or heard:
// cameras keep their settings and do the projection maths, animation states advance their time while playing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
    public enum TransparencySortMode { Default, Perspective, Orthographic }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
    public enum LightShadows { None, Hard, Soft }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public float depth;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public TransparencySortMode transparencySortMode;

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 onNear = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : onNear - transform.position;
            return new Ray(onNear, dir);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            return new Vector3((p.x - rect.x * Screen.width) / (rect.width * Screen.width), (p.y - rect.y * Screen.height) / (rect.height * Screen.height), p.z);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewport(position)); }

    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Silent: a clip "plays" for its length.</summary>
    public class AudioSource : Behaviour, ITick
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public int priority = 128;
        float playedFor = -1f;
        float delay;

        public AudioSource() { Engine.ticking.Add(this); }

        public bool isPlaying
        {
            get { return playedFor >= 0f && clip != null && (loop || playedFor < clip.length); }
        }

        public void Play() { playedFor = 0f; delay = 0f; }
        public void PlayDelayed(float seconds) { playedFor = -seconds; delay = seconds; }
        public void Stop() { playedFor = -1f; delay = 0f; }
        /// <summary>
        /// Does nothing here, so isPlaying stays true. In Unity, Pause halts playback and isPlaying
        /// turns false.
        /// </summary>
        public void Pause() { }
        /// <summary>
        /// Neither overload plays anything here, whereas Unity plays the clip over whatever the
        /// source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

        void ITick.Tick(float dt)
        {
            if (playedFor >= 0f || delay > 0f) playedFor += dt;
            if (playedFor >= 0f) delay = 0f;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public float frameRate = 30f;
        public WrapMode wrapMode;
    }

    public sealed class AnimationState
    {
        internal bool playing;

        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float weight = 1f;
        public WrapMode wrapMode;
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float normalizedTime
        {
            get { return length == 0f ? 0f : time / length; }
            set { time = value * length; }
        }
        public bool enabled { get { return playing; } set { playing = value; } }
    }

    /// <summary>States advance time × speed while playing; Once/Default stop at the end, the others keep going.</summary>
    public class Animation : Behaviour, ITick, IEnumerable
    {
        public AnimationClip clip;
        public List<AnimationClip> clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;
        readonly List<AnimationState> states = new List<AnimationState>();

        public Animation() { Engine.ticking.Add(this); }

        List<AnimationState> States
        {
            get
            {
                if (states.Count == 0)
                {
                    foreach (AnimationClip c in clips) if (c != null) AddClip(c, c.name);
                    if (clip != null && Find(clip.name) == null) AddClip(clip, clip.name);
                }
                return states;
            }
        }

        AnimationState Find(string n)
        {
            foreach (AnimationState s in states) if (s.name == n) return s;
            return null;
        }

        public AnimationState this[string name] { get { List<AnimationState> all = States; return Find(name); } }

        public void AddClip(AnimationClip c, string newName)
        {
            List<AnimationState> all = States;
            AnimationState s = Find(newName);
            if (s == null) { s = new AnimationState { name = newName }; states.Add(s); }
            s.clip = c;
            s.wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
        }

        public bool isPlaying { get { return States.Exists(s => s.playing); } }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            // The PlayMode argument is ignored, so every other state stops and rewinds. Unity's
            // StopSameLayer stops only the states on the same layer.
            foreach (AnimationState o in states) if (o != s) { o.playing = false; o.time = 0f; }
            if (!s.playing) s.time = 0f;
            s.playing = true;
            return true;
        }

        /// <summary>
        /// In every overload the fade length is ignored and the switch is instant, unlike Unity,
        /// which blends the weights over the given time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public void Stop() { foreach (AnimationState s in States) { s.playing = false; s.time = 0f; } }

        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.playing = false; s.time = 0f; } }

        void ITick.Tick(float dt)
        {
            foreach (AnimationState s in states)
            {
                if (!s.playing) continue;
                s.time += dt * s.speed;
                if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && s.time >= s.length)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        // For blank texture assets read from a file.
        Texture2D() : this(0, 0) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels(int miplevel = 0) { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// ReadPixels leaves the pixels as they were and Apply does nothing. In Unity, ReadPixels
        /// copies the screen rectangle into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>There is no renderer: the picture is blank, but the PNG is real.</summary>
        public byte[] EncodeToPNG()
        {
            System.IO.MemoryStream png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, width); WriteInt(ihdr, 4, height);
            // Bit depth 8 and colour type 2 (truecolour without alpha) mean alpha is dropped
            // whatever the format, unlike Unity, which keeps it for formats that have one.
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            System.IO.MemoryStream raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw.WriteByte((byte)(Mathf.Clamp01(c.r) * 255)); raw.WriteByte((byte)(Mathf.Clamp01(c.g) * 255)); raw.WriteByte((byte)(Mathf.Clamp01(c.b) * 255));
                }
            }
            System.IO.MemoryStream z = new System.IO.MemoryStream();
            using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
                raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class Shader : Object
    {
        static readonly HashSet<string> keywords = new HashSet<string>();
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        /// <summary>
        /// Gives a new shader for any name, where Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Color color = Color.white;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only these four fields, not values set with SetFloat, SetVector or SetColor,
        /// while Unity copies every property.
        /// </summary>
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; renderQueue = source.renderQueue; color = source.color; }

        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
        public void SetColor(string propertyName, Color c) { properties[propertyName] = c; }
        public float GetFloat(string propertyName) { return properties.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
    }

    public class Renderer : Component
    {
        Material instance;

        public bool enabled = true;
        public Material sharedMaterial = new Material();
        public int lightmapIndex = -1;

        public Material material
        {
            // The instance is kept apart, so sharedMaterial still gives the original afterwards.
            // In Unity, reading or setting material also makes sharedMaterial give that instance.
            get { if (instance == null) instance = new Material(sharedMaterial ?? new Material()); return instance; }
            set { instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds;
        public Transform rootBone;
        public Mesh sharedMesh;
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns and replaces the shared mesh itself, where Unity's getter hands back a copy of
        /// the shared mesh the first time it is read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    /// <summary>Effects never draw; a non-looping system is dead at once, so its owner recycles it.</summary>
    public class ParticleSystem : Component
    {
        public bool loop;
        public float playbackSpeed = 1f;
        public float startSize = 1f;
        bool stopped;

        public bool isPlaying { get { return !stopped && loop; } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return !stopped && loop; }
        public void Play() { stopped = false; }
        public void Stop() { stopped = true; }
        public void Clear() { }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar;
        public Texture2D lightmapNear;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing here, while Unity merges the children's meshes into static batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
