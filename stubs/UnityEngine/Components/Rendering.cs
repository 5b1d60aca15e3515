// Stand-in for UnityEngine (rendering): renderers, meshes, materials, shaders, sprites, textures, text meshes, lights, particles, gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    // A component that gives the renderer on its object a local-space box (TextMesh).
    internal interface ILocalBounds
    {
        Bounds LocalBounds { get; }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials;

        public bool enabled { get; set; } = true;

        // World-space axis-aligned box around the local box of what is drawn.
        public Bounds bounds => Geometry3.ToWorld(transform, LocalBounds);

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Material material => materials.FirstOrDefault();

        // As in the engine, reading gives this renderer's own copies (made on the first read).
        public Material[] materials
        {
            get
            {
                m_Materials = m_Materials ?? new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                if (m_Materials.Any(m => m != null && m.m_Owner != this))
                {
                    m_Materials = m_Materials.Select(m => m == null || m.m_Owner == this ? m : new Material(m) { m_Owner = this, name = m.name + " (Instance)" }).ToArray();
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class MeshRenderer : Renderer
    {
        // From the text on this object if any, else from the MeshFilter's mesh.
        internal override Bounds LocalBounds
        {
            get
            {
                ILocalBounds text = GetComponent<ILocalBounds>();
                MeshFilter filter = GetComponent<MeshFilter>();
                return text != null ? text.LocalBounds : filter != null && filter.mesh != null ? filter.mesh.bounds : base.LocalBounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        internal override Bounds LocalBounds => localBounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    // No vertices here: the box is all that is kept (a unit cube unless set).
    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> m_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!m_Shaders.TryGetValue(name, out Shader shader))
            {
                m_Shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }
    }

    // Keeps the values set on it; nothing is drawn.
    public class Material : Object
    {
        internal Renderer m_Owner;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Color color
        {
            get { return m_Colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    // Pixels are not kept, only the size (art here is a blank placeholder).
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        private Vector2 m_Pivot;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is normalised (0..1 of the rect).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture != null && (rect.x + rect.width > texture.width || rect.y + rect.height > texture.height))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not create sprite ({0:F6}, {1:F6}, {2:F6}, {3:F6}) from a {4}x{5} texture.", rect.x, rect.y, rect.width, rect.height, texture.width, texture.height));
            }
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, m_Pivot = pivot, name = texture != null ? texture.name : "Sprite" };
        }

        // Local box in world units, placed so the pivot is the origin.
        public Bounds bounds
        {
            get
            {
                float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit;
                return new Bounds(new Vector3(w * (0.5f - m_Pivot.x), h * (0.5f - m_Pivot.y), 0f), new Vector3(w, h, 0.2f));
            }
        }
    }

    // Text drawn by the MeshRenderer beside it, anchored upper left (the engine's default): each
    // character 0.1 wide and each line 0.15 high, times characterSize. Rich-text tags are not drawn.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component, ILocalBounds
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;

        Bounds ILocalBounds.LocalBounds
        {
            get
            {
                string[] lines = System.Text.RegularExpressions.Regex.Replace(text ?? "", "<[^<>]*>", "").Split('\n');
                float w = lines.Max(l => l.Length) * 0.1f * characterSize, h = lines.Length * 0.15f * characterSize;
                return new Bounds(new Vector3(w * 0.5f, -h * 0.5f, 0f), new Vector3(w, h, 0f));
            }
        }
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.None;
    }

    public class ParticleSystem : Component
    {
        public int maxParticles = 1000;
    }

    // Named by the game only (a cast of an instantiated dialog).
    public class RectTransform : Transform
    {
    }

    public class GUISkin : Object
    {
    }

    // Gizmos draw in the editor's scene view only.
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    internal static class Geometry3
    {
        // Axis-aligned world box around the 8 corners of a local box.
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            }
            return world;
        }
    }
}
