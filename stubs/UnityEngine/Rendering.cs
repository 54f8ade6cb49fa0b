// Stand-in for the Unity engine's rendering types. Nothing is drawn: renderers, materials,
// sprites and shaders are plain holders of the values the code sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>Holds the colours, textures and texture offsets set on it, by property name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color
        {
            get { return colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
            set { colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
            set { textures["_MainTex"] = value; }
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        /// <summary>Nothing reads a float back here, so it is not kept.</summary>
        public void SetFloat(string name, float value)
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 offset) ? offset : Vector2.zero;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone4 = 4
    }

    public class Renderer : Component
    {
        Material own;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of the shared material, made on first use (as Unity does).</summary>
        public Material material
        {
            get
            {
                if (own == null)
                {
                    own = sharedMaterial == null ? new Material() : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                }
                return own;
            }
            set
            {
                own = value;
                sharedMaterial = value;
            }
        }

        /// <summary>This renderer's own material copies; a renderer here holds one material.</summary>
        public Material[] materials
        {
            get { return new[] { material }; }
        }

        /// <summary>No camera draws anything here: a renderer counts as seen while it is enabled and active.</summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>With no mesh to measure, the world box is the point at the transform.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Light : Behaviour
    {
    }

    public class LightProbeGroup : Behaviour
    {
        public Vector3[] probePositions { get; set; } = new Vector3[0];
    }

    public class Projector : Behaviour
    {
    }
}
