// Stand-in for the Unity engine (UnityEngine), which no registry serves: the members the plugin
// calls, plus what the host needs to set a scene. Nothing renders here; textures only hold pixels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public enum HideFlags { None = 0, DontUnloadUnusedAsset = 32 }
    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }
    public enum RenderTextureFormat { ARGB32 }
    public enum RenderTextureReadWrite { sRGB }
    public enum GradientMode { Blend, Fixed }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    /// <summary>
    /// Unity's == and bool conversion also count a destroyed object as null; this stub has no
    /// destroying, so both only compare references.
    /// </summary>
    public class Object {
        public string name;
        public HideFlags hideFlags;

        // Reference equality: a true comparison, never the two objects' truth values.
        public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !ReferenceEquals(x, y);

        /// <summary>
        /// True when not null.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
    }

    public sealed class GameObject : Object {
        private readonly List<Component> components = new List<Component>();
        private readonly List<GameObject> children = new List<GameObject>();
        private readonly GameObject parent;
        private bool activeSelf = true;

        /// <summary>
        /// The parent stands in for Unity's transform hierarchy.
        /// </summary>
        public GameObject(string name = "GameObject", GameObject parent = null) {
            this.name = name;
            this.parent = parent;
            parent?.children.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Calls the component's Awake, as Unity does; that is how the mod loader starts a plugin.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            // Only Awake runs here; Unity also calls OnEnable at once on an active object, and
            // Start before its first Update.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive) {
            if(!includeInactive && !activeInHierarchy) return;

            found.AddRange(components.OfType<T>());
            foreach(GameObject child in children) child.CollectComponents(found, includeInactive);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Renderer : Component {
        public bool enabled = true;
        private Material[] materials = new Material[0];

        /// <summary>
        /// The getter returns a new array, as Unity's does.
        /// </summary>
        public Material[] sharedMaterials {
            get => (Material[])materials.Clone();
            set => materials = (Material[])value.Clone();
        }
    }

    public sealed class Light : Behaviour {
        public Color color;
    }

    public sealed class ParticleSystem : Component {
        private MinMaxGradient startColor, lifetimeColor;

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        /// <summary>
        /// Writes through to its system, like Unity's modules.
        /// </summary>
        public struct MainModule {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct ColorOverLifetimeModule {
            private readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system) => this.system = system;

            public MinMaxGradient color { get => system.lifetimeColor; set => system.lifetimeColor = value; }
        }

        /// <summary>
        /// As in Unity, color is colorMax and gradient is gradientMax.
        /// </summary>
        public struct MinMaxGradient {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMin, gradientMax;

            public MinMaxGradient(Color color) : this() => (mode, colorMax) = (ParticleSystemGradientMode.Color, color);
            public MinMaxGradient(Color min, Color max) : this() => (mode, colorMin, colorMax) = (ParticleSystemGradientMode.TwoColors, min, max);
            public MinMaxGradient(Gradient gradient) : this() => (mode, gradientMax) = (ParticleSystemGradientMode.Gradient, gradient);
            public MinMaxGradient(Gradient min, Gradient max) : this() => (mode, gradientMin, gradientMax) = (ParticleSystemGradientMode.TwoGradients, min, max);

            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
        }
    }

    public struct GradientColorKey {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) => (this.color, this.time) = (color, time);
    }

    public struct GradientAlphaKey {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) => (this.alpha, this.time) = (alpha, time);
    }

    public sealed class Gradient {
        private GradientColorKey[] colors = new GradientColorKey[0];
        private GradientAlphaKey[] alphas = new GradientAlphaKey[0];
        public GradientMode mode;

        /// <summary>
        /// Copies, as in Unity.
        /// </summary>
        public GradientColorKey[] colorKeys => (GradientColorKey[])colors.Clone();
        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])alphas.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
            colors = (GradientColorKey[])colorKeys.Clone();
            alphas = (GradientAlphaKey[])alphaKeys.Clone();
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);

        public static void RGBToHSV(Color rgb, out float H, out float S, out float V) {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b)), delta = max - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));

            V = max;
            S = max > 0f ? delta / max : 0f;

            if(delta <= 0f) H = 0f;
            else if(max == rgb.r) H = Mathf.Repeat((rgb.g - rgb.b) / delta, 6f) / 6f;
            else if(max == rgb.g) H = ((rgb.b - rgb.r) / delta + 2f) / 6f;
            else H = ((rgb.r - rgb.g) / delta + 4f) / 6f;
        }

        public static Color HSVToRGB(float H, float S, float V) {
            float sector = Mathf.Repeat(H, 1f) * 6f, chroma = V * S;
            // Each channel's distance from its sector on the hue circle.
            float Channel(float n) => V - chroma * Math.Max(0f, Math.Min(1f, Math.Min(Mathf.Repeat(n + sector, 6f), 4f - Mathf.Repeat(n + sector, 6f))));

            return new Color(Channel(5f), Channel(3f), Channel(1f));
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf {
        /// <summary>
        /// Unity's Repeat also clamps the result to between 0 and length, which this stub does not.
        /// </summary>
        public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;
    }

    public static class ColorUtility {
        public static string ToHtmlStringRGB(Color color) => string.Concat(new[] { color.r, color.g, color.b }.Select(c => ((int)Math.Round(Math.Max(0f, Math.Min(1f, c)) * 255f)).ToString("X2")));
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);
    }

    public static class Shader {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Ids are handed out as 0, 1, 2 in the order names are first asked for; Unity's ids are
        /// not numbered that way and can differ between runs, so the only rule that carries over is
        /// that a name keeps its id within a run.
        /// </summary>
        public static int PropertyToID(string name) {
            if(!ids.TryGetValue(name, out int id)) ids.Add(name, id = ids.Count);
            return id;
        }
    }

    public sealed class Material : Object {
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material() { }

        public Material(Material source) {
            name = source.name;
            textures = new Dictionary<int, Texture>(source.textures);
            colors = new Dictionary<int, Color>(source.colors);
        }

        public Texture GetTexture(int id) => textures.TryGetValue(id, out Texture texture) ? texture : null;
        public void SetTexture(int id, Texture texture) => textures[id] = texture;
        public Color GetColor(int id) => colors.TryGetValue(id, out Color color) ? color : default;
        public void SetColor(int id, Color color) => colors[id] = color;
    }

    /// <summary>
    /// Holds its pixels, row by row from the bottom.
    /// </summary>
    public class Texture : Object {
        public int width, height;
        public readonly int mipmapCount = 1;
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;
        internal Color[] pixels = new Color[0];

        internal void Resize(int width, int height) => (this.width, this.height, pixels) = (width, height, new Color[width * height]);
    }

    public sealed class Texture2D : Texture {
        /// <summary>
        /// The format and mipChain arguments are ignored, so mipmapCount stays 1 even where Unity
        /// would build a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Resize(width, height);

        /// <summary>
        /// Takes the PNG's width and height from its header; nothing renders here, so no pixels are decoded.
        /// </summary>
        public bool LoadImage(byte[] data) {
            // The IHDR chunk's big-endian width and height follow the signature and chunk header.
            int Read(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];

            // Unity decodes the pixels and returns false for data it can't read; here the data is
            // not checked, the pixels are replaced by a blank array of the header's size, and the
            // result is always true.
            Resize(Read(16), Read(20));
            return true;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        /// <summary>
        /// There is no GPU to upload to, so the pixels held are final.
        /// </summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY) {
            RenderTexture active = RenderTexture.active;

            for(int y = 0; y < (int)source.height; y++) {
                for(int x = 0; x < (int)source.width; x++) pixels[(destY + y) * width + destX + x] = active.pixels[((int)source.y + y) * active.width + (int)source.x + x];
            }
        }
    }

    public sealed class RenderTexture : Texture {
        public static RenderTexture active;

        /// <summary>
        /// The depth buffer, format and read-write arguments are ignored.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) {
            RenderTexture texture = new RenderTexture();
            texture.Resize(width, height);
            return texture;
        }

        /// <summary>
        /// Nothing is pooled here, so the garbage collector frees it.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temporary) { }
    }

    public static class Graphics {
        /// <summary>
        /// Copies the pixels, scaled to the destination by nearest sampling.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) {
            // Unity's Blit also makes dest the active render texture; this stub leaves
            // RenderTexture.active as it was, so a ReadPixels after it still reads whatever was
            // active before.
            for(int y = 0; y < dest.height; y++) {
                for(int x = 0; x < dest.width; x++) dest.pixels[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
            }
        }
    }

    public sealed class Sprite : Object {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}

namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        public Color color;
    }
}

namespace UnityEngine.Rendering.PostProcessing {
    /// <summary>
    /// The screen tint a post-processing effect carries.
    /// </summary>
    public sealed class PostProcessVolume : Behaviour { }
}
