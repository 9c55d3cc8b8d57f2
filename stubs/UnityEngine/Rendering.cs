// Stand-in for the Unity engine (UnityEngine.dll): textures, materials, meshes and renderers (kept as data, nothing is
// drawn), Font, ParticleEmitter and Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name, known or not, gives a new shader here, while Unity's Shader.Find gives
            // null when no shader has that name.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    // Properties by name: "_Color" is color, "_MainTex" mainTexture.
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }

        public Color color { get { return Get(colors, "_Color", Color.white); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get(offsets, "_MainTex", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get(scales, "_MainTex", Vector2.one); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string property, Color value) { colors[property] = value; }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public void SetTexture(string property, Texture value) { textures[property] = value; }
        public void SetTextureOffset(string property, Vector2 value) { offsets[property] = value; }
        public void SetTextureScale(string property, Vector2 value) { scales[property] = value; }

        public Texture GetTexture(string property)
        {
            return Get(textures, property, null);
        }

        private static T Get<T>(Dictionary<string, T> values, string property, T missing)
        {
            T value;
            return values.TryGetValue(property, out value) ? value : missing;
        }

        internal override Object Copy()
        {
            return new Material(this);
        }
    }

    // The arrays are copied in and out, as in Unity; setting vertices or triangles recalculates the bounds.
    public class Mesh : Object
    {
        private Vector3[] verticesValue = new Vector3[0];
        private Vector2[] uvValue = new Vector2[0];
        private Vector3[] normalsValue = new Vector3[0];
        private Color[] colorsValue = new Color[0];
        private int[] trianglesValue = new int[0];

        public Mesh()
        {
            name = "";
        }

        public Vector3[] vertices { get { return (Vector3[])verticesValue.Clone(); } set { verticesValue = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])uvValue.Clone(); } set { uvValue = (Vector2[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])normalsValue.Clone(); } set { normalsValue = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])colorsValue.Clone(); } set { colorsValue = (Color[])value.Clone(); } }
        /// <summary>
        /// Indices are not checked against the vertex count here, unlike Unity, which rejects
        /// triangles that point past the vertices.
        /// </summary>
        public int[] triangles { get { return (int[])trianglesValue.Clone(); } set { trianglesValue = (int[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount { get { return verticesValue.Length; } }
        public Bounds bounds { get; set; }

        // The raw arrays, for the engine's own reading (raycasts).
        internal Vector3[] VerticesData { get { return verticesValue; } }
        internal int[] TrianglesData { get { return trianglesValue; } }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(verticesValue[0], Vector3.zero);
            foreach (Vector3 v in verticesValue)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // Each vertex gets the normalized sum of the normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[verticesValue.Length];
            for (int i = 0; i + 2 < trianglesValue.Length; i += 3)
            {
                int a = trianglesValue[i], b = trianglesValue[i + 1], c = trianglesValue[i + 2];
                Vector3 n = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                result[a] += n;
                result[b] += n;
                result[c] += n;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            normalsValue = result;
        }

        public void Clear()
        {
            verticesValue = new Vector3[0];
            uvValue = new Vector2[0];
            normalsValue = new Vector3[0];
            colorsValue = new Color[0];
            trianglesValue = new int[0];
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        [NonSerialized]
        private bool ownsMesh;

        public Mesh sharedMesh { get; set; }

        // The first read makes this object's own copy of a shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)Instantiate(sharedMesh);
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public class Renderer : Component
    {
        [NonSerialized]
        private bool ownsMaterial;
        private Material sharedMaterialValue;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return sharedMaterialValue; }
            set
            {
                sharedMaterialValue = value;
                ownsMaterial = false;
            }
        }

        // The first read makes this renderer's own copy of a shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterialValue != null)
                {
                    string source = sharedMaterialValue.name;
                    sharedMaterialValue = new Material(sharedMaterialValue);
                    sharedMaterialValue.name = source + " (Instance)";
                    ownsMaterial = true;
                }
                return sharedMaterialValue;
            }
            set { sharedMaterial = value; }
        }

        // The world box of the MeshFilter's mesh; a point at the position for other renderers.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return Physics.TransformBounds(transform, filter.sharedMesh.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public float startWidth { get; set; } = 1;
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material { get; set; }
    }

    // Particles are not simulated: the emitter keeps its settings.
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3;
        public float maxEnergy { get; set; } = 3;
        public Vector3 localVelocity { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // Plays its clip by time: the clip is playing until its length has passed.
    public class Animation : Behaviour
    {
        [NonSerialized]
        private float playEnd = float.NegativeInfinity;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return Time.time < playEnd; } }

        public bool Play()
        {
            // Looping is not modelled, so isPlaying turns false once one clip length has passed,
            // where Unity keeps a looping clip playing.
            playEnd = clip == null ? float.NegativeInfinity : Time.time + clip.length;
            return clip != null;
        }

        public void Stop()
        {
            playEnd = float.NegativeInfinity;
        }
    }
}
