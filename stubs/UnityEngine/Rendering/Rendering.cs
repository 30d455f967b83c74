// Stands in for Unity's rendering: cameras, renderers, meshes, materials, textures, lights, particles and
// the scene's render settings hold what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RFloat = 14, RHalf = 15, R8 = 16, DefaultHDR = 9 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Each property name gets its own number, as the engine's table does.
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }

        // No shader sources are shipped: each name is a blank shader.
        public static Shader Find(string name)
        {
            // Never null here, whereas Unity returns null for a name it has no shader for.
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalFloat(int nameID, float value) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalVector(int nameID, Vector4 value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void SetGlobalTexture(int nameID, Texture value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture(Shader.PropertyToID("_MainTex")); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }

        private T Get<T>(int id) { return m_Values.TryGetValue(id, out object v) && v is T t ? t : default; }

        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(int nameID) { return Get<Color>(nameID); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public Vector4 GetVector(int nameID) { return Get<Vector4>(nameID); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID); }
        /// <summary>
        /// True only once a value was set on this material; Unity asks the shader whether it
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) { return m_Values.ContainsKey(Shader.PropertyToID(name)); }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        public void Clear() { m_Values.Clear(); }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always clamps out-of-range coordinates; Unity clamps or repeats them according to
        /// wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public void Apply() { }

        // RGBA32 bytes, four per pixel, row by row.
        public void LoadRawTextureData(byte[] data)
        {
            // Unity sizes this check by the texture's format and mip chain; here it always wants
            // four bytes per pixel of one level.
            if (data.Length < width * height * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = new Color(data[i * 4] / 255f, data[i * 4 + 1] / 255f, data[i * 4 + 2] / 255f, data[i * 4 + 3] / 255f);
        }

        // Takes the size of a PNG or JPEG image; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data == null) return false;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                {
                    if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                }
            }
            if (w <= 0 || h <= 0) return false;
            width = w;
            height = h;
            m_Pixels = new Color[w * h];
            return true;
        }
    }

    public sealed class Texture2DArray : Texture
    {
        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
        public int depth { get; private set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format) { }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public sealed class Mesh : Object
    {
        private int[][] m_Indices = { new int[0] };
        private MeshTopology[] m_Topology = { MeshTopology.Triangles };

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public Bounds bounds { get; set; }
        /// <summary>
        /// Assigning triangles leaves bounds as they were, unlike Unity, which recalculates them;
        /// only RecalculateBounds updates them here.
        /// </summary>
        public int[] triangles { get { return m_Indices[0]; } set { SetIndices(value, MeshTopology.Triangles, 0); } }

        public int subMeshCount
        {
            get { return m_Indices.Length; }
            set
            {
                Array.Resize(ref m_Indices, value);
                Array.Resize(ref m_Topology, value);
                for (int i = 0; i < value; i++) if (m_Indices[i] == null) m_Indices[i] = new int[0];
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_Indices[submesh] = indices;
            m_Topology[submesh] = topology;
        }


        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0];
            m_Indices = new[] { new int[0] };
            m_Topology = new[] { MeshTopology.Triangles };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int s = 0; s < m_Indices.Length; s++)
            {
                if (m_Topology[s] != MeshTopology.Triangles) continue;
                int[] t = m_Indices[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity gives the filter its own copy of the shared mesh on first read; here it is the
        /// shared mesh itself, made only when none is set.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock m_Block;
        public bool enabled { get; set; } = true;
        public bool forceRenderingOff { get; set; }
        /// <summary>
        /// Always false; Unity reports whether any camera renders this renderer.
        /// </summary>
        public bool isVisible => false;
        /// <summary>
        /// A zero-size box at the transform's position, whereas Unity gives the world box around
        /// the rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        // Unity gives each renderer its own copies here; the stand-in hands out the shared ones.
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        /// <summary>
        /// Like material, these are the shared materials and the same array, not per-renderer
        /// copies.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
        /// <summary>
        /// Leaves dest unchanged; Unity copies the renderer's block into it. The block given to
        /// SetPropertyBlock is kept but never read.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) { }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, value); } }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // Modules are views on their particle system, as in Unity: setting through a copy changes the system.
        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public Vector3 scale { get { return ps.m_ShapeScale; } set { ps.m_ShapeScale = value; } }
        }

        private Vector3 m_ShapeScale = Vector3.one;
        private MinMaxCurve m_StartSize = 1f, m_RateOverTime = 10f;
        private int m_MaxParticles = 1000;
        private bool m_Loop = true, m_EmissionEnabled = true, m_Playing;

        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };
        public bool isPlaying => m_Playing;
        // No particles are ever made: a system is alive only while it plays.
        public bool IsAlive(bool withChildren = true) { return m_Playing; }

        public void Play(bool withChildren = true) { m_Playing = true; }
        public void Stop(bool withChildren = true) { m_Playing = false; }
        public void Pause(bool withChildren = true) { m_Playing = false; }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
    }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> m_Buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        public Camera() { lock (s_Cameras) s_Cameras.Add(this); }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                lock (s_Cameras)
                {
                    s_Cameras.RemoveAll(c => c == null);
                    foreach (var c in s_Cameras)
                        if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
        public static Camera current { get; set; }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Fixed unless set; Unity derives the default from the screen's or target texture's
        /// aspect.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        /// <summary>
        /// The whole screen or target; Unity scales these by the camera's rect.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>
        /// Identity and not used by the point conversions below; Unity derives it from the field of
        /// view and clip planes.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public void SetReplacementShader(Shader shader, string replacementTag) { }

        // Half the view's height at one unit in front (perspective), or the half height (orthographic).
        private float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(p.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(p.x / (h * aspect) * 0.5f + 0.5f, p.y / h * 0.5f + 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var p = new Vector3((position.x / pixelWidth - 0.5f) * 2f * h * aspect, (position.y / pixelHeight - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * p;
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_Buffers.TryGetValue(evt, out var list)) m_Buffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (m_Buffers.TryGetValue(evt, out var list)) list.Remove(buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            return m_Buffers.TryGetValue(evt, out var list) ? list.ToArray() : new CommandBuffer[0];
        }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
    }

    public sealed class LightProbeGroup : Behaviour
    {
    }

    public sealed class LightProbes : Object { }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing; Unity copies source into dest, through mat's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far) of a perspective camera's view, facing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * camera.aspect;
            Quaternion r = t.rotation;
            return new[]
            {
                new Plane(r * new Vector3(1f, 0f, tanH), t.position), new Plane(r * new Vector3(-1f, 0f, tanH), t.position),
                new Plane(r * new Vector3(0f, 1f, tanV), t.position), new Plane(r * new Vector3(0f, -1f, tanV), t.position),
                new Plane(t.forward, t.position + t.forward * camera.nearClipPlane), new Plane(-t.forward, t.position + t.forward * camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) < -r) return false;
            }
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            return $"{ToByte(color.r):X2}{ToByte(color.g):X2}{ToByte(color.b):X2}{ToByte(color.a):X2}";
        }

        private static int ToByte(float v) { return (int)Math.Round(Mathf.Clamp01(v) * 255f); }
    }
}

namespace UnityEngine.Rendering
{
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }

    public enum CameraEvent
    {
        BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture,
        BeforeGBuffer, AfterGBuffer, BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass,
        BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque, AfterImageEffectsOpaque,
        BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects,
        AfterEverything, BeforeReflections, AfterReflections, BeforeHaloAndLensFlares, AfterHaloAndLensFlares
    }

    public enum BuiltinRenderTextureType
    {
        CurrentActive = 1, CameraTarget = 2, Depth = 3, DepthNormals = 4, ResolvedDepth = 5,
        GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13
    }

    public struct RenderTargetIdentifier
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly int m_NameID;
        private readonly Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; m_Texture = null; }
        public RenderTargetIdentifier(int nameID) { m_Type = 0; m_NameID = nameID; m_Texture = null; }
        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name)) { }
        public RenderTargetIdentifier(Texture tex) { m_Type = 0; m_NameID = -1; m_Texture = tex; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
        public static implicit operator RenderTargetIdentifier(string name) { return new RenderTargetIdentifier(name); }
        public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier(tex); }
    }

    /// <summary>Records nothing: there is no renderer to play it back.</summary>
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; }
        public void Clear() { }
        public void Release() { }
        public void Dispose() { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass = -1) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) { }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) { }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
        public void SetGlobalVector(int nameID, Vector4 value) { }
        public void SetGlobalVector(string name, Vector4 value) { }
        public void SetGlobalFloat(int nameID, float value) { }
        public void SetGlobalFloat(string name, float value) { }
        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) { }
    }
}
