// Stands in for Unity's rendering components and assets (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer, Material, MaterialPropertyBlock, Shader, Mesh, MeshFilter, Texture/Texture2D, Sprite, Light, Camera,
// RenderSettings, TextMesh): state only. Nothing is drawn; components keep what the code sets and give it back.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    /// <summary>Stable name -> int ids shared by Shader.PropertyToID and Animator.StringToHash (CRC-32 of the name).</summary>
    internal static class NameHash
    {
        static readonly uint[] s_Table = MakeTable();
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
            return t;
        }
        public static int Of(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = s_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int id = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_Names) s_Names[id] = name;
            return id;
        }
        public static string NameOf(int id) { lock (s_Names) return s_Names.TryGetValue(id, out var n) ? n : null; }
    }

    /// <summary>Named values of a material or property block, keyed by property id.</summary>
    internal sealed class PropertyStore
    {
        public readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
        public PropertyStore Clone() { var p = new PropertyStore(); foreach (var kv in values) p.values[kv.Key] = kv.Value; return p; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        static readonly HashSet<string> s_Keywords = new HashSet<string>();
        static readonly PropertyStore s_Globals = new PropertyStore();
        internal Shader() { }
        public static Shader Find(string name)
        {
            // Makes and keeps a shader for any name, so this never returns null; Unity returns
            // null when no shader has that name.
            if (!s_Found.TryGetValue(name, out var s)) s_Found[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name) => NameHash.Of(name);
        public static void EnableKeyword(string keyword) => s_Keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_Keywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_Keywords.Contains(keyword);
        public static void SetGlobalFloat(string name, float value) => s_Globals.values[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_Globals.values[nameID] = value;
        public static void SetGlobalColor(string name, Color value) => s_Globals.values[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => s_Globals.values[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals.values[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_Globals.values[nameID] = value;
        public static float GetGlobalFloat(string name) => s_Globals.Get<float>(PropertyToID(name));
        public static Color GetGlobalColor(string name) => s_Globals.Get<Color>(PropertyToID(name));
        public static Vector4 GetGlobalVector(string name) => s_Globals.Get<Vector4>(PropertyToID(name));
    }

    public class Material : Object
    {
        internal PropertyStore m_Props = new PropertyStore();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            m_Props = source.m_Props.Clone();
            m_Keywords.UnionWith(source.m_Keywords);
        }
        public void CopyPropertiesFromMaterial(Material mat) { m_Props = mat.m_Props.Clone(); m_Keywords.Clear(); m_Keywords.UnionWith(mat.m_Keywords); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set { m_Keywords.Clear(); m_Keywords.UnionWith(value); } }
        /// <summary>
        /// True only for properties that were set on this material; Unity answers from the
        /// properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Props.values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_Props.values.ContainsKey(nameID);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void SetFloat(string name, float value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_Props.values[nameID] = value;
        public float GetFloat(string name) => m_Props.Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Props.Get<float>(nameID);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_Props.values[nameID] = value;
        /// <summary>
        /// An unset property reads as the type's default here, not the default the shader declares
        /// as in Unity.
        /// </summary>
        public Color GetColor(string name) => m_Props.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Props.Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => m_Props.values[nameID] = value;
        public Vector4 GetVector(string name) => m_Props.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Props.Get<Vector4>(nameID);
        public void SetTexture(string name, Texture value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => m_Props.values[nameID] = value;
        public Texture GetTexture(string name) => m_Props.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_Props.Get<Texture>(nameID);
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyStore m_Props = new PropertyStore();
        public bool isEmpty => m_Props.values.Count == 0;
        public void Clear() => m_Props.values.Clear();
        public void SetFloat(string name, float value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_Props.values[nameID] = value;
        public float GetFloat(string name) => m_Props.Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Props.Get<float>(nameID);
        public void SetColor(string name, Color value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_Props.values[nameID] = value;
        public Color GetColor(string name) => m_Props.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Props.Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => m_Props.values[nameID] = value;
        public Vector4 GetVector(string name) => m_Props.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Props.Get<Vector4>(nameID);
        public void SetTexture(string name, Texture value) => m_Props.values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => m_Props.values[nameID] = value;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        internal Texture() { }
    }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Centred at the origin whatever the pivot; in Unity the centre of the bounds moves with
        /// the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        /// <summary>
        /// These array fields give out the mesh's own arrays, where Unity's properties return
        /// copies.
        /// </summary>
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public Mesh() { }
        /// <summary>
        /// The getter hands back the mesh's own array, so writing into it changes the mesh; Unity
        /// returns a copy.
        /// </summary>
        public Vector3[] vertices { get => m_Vertices; set { m_Vertices = value ?? new Vector3[0]; RecalculateBounds(); } }
        public int vertexCount => m_Vertices.Length;
        public void Clear() { m_Vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; bounds = default; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        internal Mesh Copy()
        {
            var m = new Mesh { normals = (Vector3[])normals.Clone(), uv = (Vector2[])uv.Clone(), colors = (Color[])colors.Clone(), triangles = (int[])triangles.Clone(), name = name + " Instance" };
            m.m_Vertices = (Vector3[])m_Vertices.Clone(); m.bounds = bounds;
            return m;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool m_Owned;
        /// <summary>As Unity: the first read gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Owned && sharedMesh != null) { sharedMesh = sharedMesh.Copy(); m_Owned = true; }
                else if (sharedMesh == null) { sharedMesh = new Mesh(); m_Owned = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; m_Owned = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Instanced;
        MaterialPropertyBlock m_Block;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int lightmapIndex = -1;
        /// <summary>
        /// True whenever the renderer is enabled on an active object; Unity is true only while some
        /// camera renders it.
        /// </summary>
        public bool isVisible => this != null && m_Enabled && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; m_Instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }

        /// <summary>As Unity: the first read makes this renderer its own copies of the shared materials.</summary>
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) };
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            m_Instanced = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = properties == null ? null : new MaterialPropertyBlock { m_Props = properties.m_Props.Clone() };
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null) foreach (var kv in m_Block.m_Props.values) dest.m_Props.values[kv.Key] = kv.Value;
        }
        public bool HasPropertyBlock() => m_Block != null;

        /// <summary>World bounds of the mesh this renderer shows (a point at the transform when there is none).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh m = LocalMesh();
                return m != null ? Shapes.LocalBox(transform, m.bounds.center, m.bounds.size) : new Bounds(transform.position, Vector3.zero);
            }
        }
        /// <summary>
        /// Only a MeshFilter mesh counts, so SpriteRenderer and LineRenderer get a zero-size box at
        /// the transform; Unity's bounds cover the sprite or line.
        /// </summary>
        internal virtual Mesh LocalMesh() { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
        readonly Dictionary<int, float> m_BlendShapes = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => m_BlendShapes[index] = value;
        public float GetBlendShapeWeight(int index) => m_BlendShapes.TryGetValue(index, out var w) ? w : 0f;
        internal override Mesh LocalMesh() => sharedMesh;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace = true;
        public bool loop;
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = new Vector3[Mathf.Max(0, value)]; System.Array.Copy(m_Positions, p, Mathf.Min(p.Length, m_Positions.Length)); m_Positions = p; }
        }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { int n = Mathf.Min(positions.Length, m_Positions.Length); System.Array.Copy(positions, m_Positions, n); }
        public int GetPositions(Vector3[] positions) { int n = Mathf.Min(positions.Length, m_Positions.Length); System.Array.Copy(m_Positions, positions, n); return n; }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public float bounceIntensity = 1f;
        public LightShadows shadows = LightShadows.None;
        public float shadowStrength = 1f;
        public int cullingMask = -1;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A pinhole camera: keeps its settings and maps points between world, viewport and screen
    /// (pixelWidth x pixelHeight pixels, settable).</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public float depth;
        public bool orthographic;
        public float orthographicSize = 5f;
        /// <summary>
        /// These fields keep whatever is set, 1920 by 1080 by default; Unity reads them from the
        /// render target and does not let them be set.
        /// </summary>
        public int pixelWidth = 1920, pixelHeight = 1080;
        public float stereoSeparation = 0.022f;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get { var l = new List<Camera>(); foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) l.Add(c); return l.ToArray(); }
        }

        float HalfHeightAt(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float hh = HalfHeightAt(p.z);
            if (Mathf.Abs(hh) < 1e-9f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + p.x / (2f * hh * aspect), 0.5f + p.y / (2f * hh), p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z);
            return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { var v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            // The ray starts at the camera's position; Unity's perspective rays start on the near
            // clip plane.
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f;
        public static float fogStartDistance = 0f;
        public static float fogEndDistance = 300f;
        public static Color ambientLight = Color.gray;
        public static float ambientIntensity = 1f;
        public static Material skybox;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;
        public int fontSize;
    }
}
