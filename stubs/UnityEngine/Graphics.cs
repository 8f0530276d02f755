// Stand-in for UnityEngine's rendering side (Camera, renderers, sprites, textures, materials, meshes,
// particles, Animator, Canvas, RectTransformUtility, Gizmos, U2D atlases). There is no renderer: these
// hold the values the game sets and reads; Camera converts points, Animator tracks its current state,
// TrailRenderer records its positions, ParticleSystem counts what it emitted.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Per-frame work hangs on Host events subscribed in static constructors: TrailRenderer records
    /// its points on endOfFrame and Animator advances on afterUpdate, each walking every object
    /// FindObjectsOfType returns, so neither hook exists until its type is first used.
    /// Renderer.material and MeshFilter.mesh tag the copy they make with the internal owner field,
    /// and they copy again only when the held object belongs to something else. The particle
    /// modules are structs that hold their system, so a setter called on any copy of a module
    /// changes that system.
    /// </summary>
    public enum Space { World, Self }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // Half the view height at distance d in front of the camera.
        float HalfHeight(float d) => orthographic ? orthographicSize : d * MathF.Tan(fieldOfView * MathF.PI / 360f);

        // The camera looks down +z from transform.position; rotation is ignored.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = HalfHeight(p.z);
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2f * h * aspect,
                c.y + (p.y / pixelHeight - 0.5f) * 2f * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float d = p.z - c.z, h = HalfHeight(d);
            return new Vector3(((p.x - c.x) / (2f * h * aspect) + 0.5f) * pixelWidth,
                ((p.y - c.y) / (2f * h) + 0.5f) * pixelHeight, d);
        }

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        Material _shared;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // A renderer in a scene has a material; one is made on first read if none was assigned.
        public Material sharedMaterial { get => _shared ??= new Material(); set => _shared = value; }

        // As in Unity, the first read copies the shared material into one this renderer owns.
        public Material material
        {
            get
            {
                if (sharedMaterial.owner != this) _shared = new Material(_shared) { owner = this };
                return _shared;
            }
            set => _shared = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector2 pivot { get; private set; } // in pixels from the rect's corner

        // pivot is normalized (0..1) within rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// textureFormat only sets format, and mipChain is ignored: pixels are always held as
        /// Color32 with no mip levels, unlike Unity, which stores the given format and builds a mip
        /// chain when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            _pixels = new Color32[width * height];
        }

        // Row by row from the bottom-left corner.
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            colors.CopyTo(_pixels, 0);
        }

        /// <summary>
        /// Does nothing here because the pixels live only in the managed array; Unity's Apply
        /// uploads them to the GPU.
        /// </summary>
        public void Apply() { }

        // There is no renderer: what is read from the screen is blank (opaque black).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    _pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 255);
        }

        // A PNG file of the pixels (8-bit RGBA, rows from the top).
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var c = _pixels[y * width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
            }
            var packed = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
    }

    public class Shader : Object { }

    // Named properties in a dictionary; color is "_Color".
    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        internal Renderer owner;
        public Shader shader { get; set; }

        public Material(Shader shader = null) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var kv in source._props) _props[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => _props[name] = value;
        public Color GetColor(string name) => _props.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetTexture(string name, Texture value) => _props[name] = value;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = { Vector3.zero, new Vector3(0, 0, 1) };
        public float widthMultiplier { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        // Copies as many as fit in positionCount; the count is not changed.
        public void SetPositions(Vector3[] positions) =>
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
    }

    // Records its transform's position at the end of each frame while emitting (a new point once it
    // moved minVertexDistance), and drops points older than time.
    public class TrailRenderer : Renderer
    {
        readonly List<Vector3> _points = new List<Vector3>();
        readonly List<float> _times = new List<float>();
        public float time { get; set; } = 5f;
        public float minVertexDistance { get; set; } = 0.1f;
        public bool emitting { get; set; } = true;
        public Gradient colorGradient { get; set; } = new Gradient();
        public int positionCount => _points.Count;

        static TrailRenderer()
        {
            Host.endOfFrame += () => { foreach (var t in FindObjectsOfType<TrailRenderer>()) t.Record(); };
        }

        public void Clear() { _points.Clear(); _times.Clear(); }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _points.Count);
            _points.CopyTo(0, positions, 0, n);
            return n;
        }

        void Record()
        {
            if (!enabled) return;
            float now = Time.time;
            while (_times.Count > 0 && now - _times[0] > time) { _times.RemoveAt(0); _points.RemoveAt(0); }
            Vector3 p = transform.position;
            if (emitting && (_points.Count == 0 || (p - _points[_points.Count - 1]).magnitude >= minVertexDistance))
            {
                _points.Add(p);
                _times.Add(now);
            }
        }
    }

    // No simulation: Emit adds to particleCount, Clear empties it. Modules are handles (structs) whose
    // setters write into their system, as in Unity.
    public class ParticleSystem : Component
    {
        MinMaxCurve _startSpeed = 5f, _rateOverTime = 10f;
        MinMaxGradient _startColor = Color.white;
        float _arc = 360f;
        Vector3 _shapeRotation;
        readonly List<Sprite> _sprites = new List<Sprite>();

        public int particleCount { get; private set; }
        public void Clear() => particleCount = 0;
        /// <summary>
        /// Emit adds the full count with no maxParticles cap, and nothing ever ages out, so the
        /// count falls only on Clear; in Unity particles die after their lifetime and the count is
        /// capped.
        /// </summary>
        public void Emit(int count) => particleCount += count;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public MinMaxCurve startSpeed { get => s._startSpeed; set => s._startSpeed = value; }
            public MinMaxGradient startColor { get => s._startColor; set => s._startColor = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem system) { s = system; }
            public float arc { get => s._arc; set => s._arc = value; }
            public Vector3 rotation { get => s._shapeRotation; set => s._shapeRotation = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem system) { s = system; }
            public MinMaxCurve rateOverTime { get => s._rateOverTime; set => s._rateOverTime = value; }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem s;
            internal TextureSheetAnimationModule(ParticleSystem system) { s = system; }
            public int spriteCount => s._sprites.Count;
            public void AddSprite(Sprite sprite) => s._sprites.Add(sprite);
            public void RemoveSprite(int index) => s._sprites.RemoveAt(index);
        }

        // A constant curve keeps its value in both constantMin and constantMax.
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        public float length { get; }
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }
        public bool IsName(string name) => _name == name;
    }

    // No controller asset: a played state loops; a triggered state (trigger name = state name) plays
    // once, for clipLengths[name] or 1 s, then returns to the last looping state. A played state with
    // a clip length plays once too. Advances by Time.deltaTime * speed each frame while enabled, or
    // by Update(dt). The clips' animation events (host: events) call their function by SendMessage
    // on this object when the state's time passes theirs.
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        internal readonly List<(string state, float time, string function)> events = new List<(string, float, string)>();
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        string _state = "", _loopState = "";
        float _time;
        bool _once;
        public float speed { get; set; } = 1f;

        static Animator()
        {
            Host.afterUpdate += () =>
            {
                foreach (var a in FindObjectsOfType<Animator>())
                    if (a.enabled) a.Update(Time.deltaTime);
            };
        }

        float Length(string state, float fallback) => clipLengths.TryGetValue(state, out var l) ? l : fallback;

        void Enter(string state, bool once)
        {
            if (!once) _loopState = state;
            _state = state;
            _once = once;
            _time = 0f;
        }

        /// <summary>
        /// layer is ignored because this Animator keeps a single state, where Unity plays the state
        /// on the given layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Enter(stateName, clipLengths.ContainsKey(stateName));
            _time = normalizedTime * Length(stateName, 1f);
        }

        public void SetTrigger(string name) => Enter(name, true);
        /// <summary>
        /// SetBool and SetFloat only store the value, and nothing here reads it, whereas in Unity
        /// parameters drive the controller's transitions.
        /// </summary>
        public void SetBool(string name, bool value) => _params[name] = value;
        public void SetFloat(string name, float value) => _params[name] = value;

        public void Update(float deltaTime)
        {
            string state = _state;
            float before = _time;
            _time += deltaTime * speed;
            float reached = _time, len = Length(_state, 1f);
            bool ended = _once && _time >= len;
            if (ended)
            {
                float over = _time - len;
                Enter(_loopState, false);
                _time = over;
            }
            foreach (var e in events.ToArray())
                if (e.state == state && e.time >= before && (e.time < reached || ended && e.time <= len))
                    gameObject.SendMessage(e.function);
        }

        /// <summary>
        /// layerIndex is ignored; the one current state is reported for any layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = Length(_state, 1f);
            return new AnimatorStateInfo(_state, len, _time / len);
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        List<int[]> _subMeshes = new List<int[]> { new int[0] };
        internal MeshFilter owner;

        // Arrays are copied in and out, as in Unity.
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])value.Clone(); }

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
                if (_subMeshes.Count > value) _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();
        public void SetTriangles(int[] triangles, int submesh) => _subMeshes[submesh] = (int[])triangles.Clone();
        public void MarkDynamic() { }

        internal Mesh Copy() => new Mesh
        {
            name = name, _vertices = _vertices, _normals = _normals,
            _subMeshes = _subMeshes.Select(t => (int[])t.Clone()).ToList()
        };
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        // As in Unity, the first read copies the shared mesh into one this filter owns.
        public Mesh mesh
        {
            get
            {
                if (_mesh == null || _mesh.owner != this) { _mesh = _mesh != null ? _mesh.Copy() : new Mesh(); _mesh.owner = this; }
                return _mesh;
            }
            set => _mesh = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    // A null camera means a screen-space overlay canvas, whose world units are screen pixels.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        // Tests against the screen-space bounds of the rect's world corners.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var corner in corners)
            {
                Vector2 s = WorldToScreenPoint(cam, corner);
                x0 = Math.Min(x0, s.x); x1 = Math.Max(x1, s.x);
                y0 = Math.Min(y0, s.y); y1 = Math.Max(y1, s.y);
            }
            return screenPoint.x >= x0 && screenPoint.x <= x1 && screenPoint.y >= y0 && screenPoint.y <= y1;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view while gizmos are
        /// shown.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }

    public static class SpriteAtlasManager
    {
        /// <summary>
        /// Nothing in this stub raises atlasRequested, unlike Unity, which raises it when a sprite
        /// needs a late-bound atlas; the onReset hook only drops the handlers.
        /// </summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        static SpriteAtlasManager() { Host.onReset += () => atlasRequested = null; }
    }
}

// src only imports this namespace.
namespace UnityEngine.Rendering { }
