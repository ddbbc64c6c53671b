using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.ParticleSystem;

namespace AllyClarity {
    /// <summary>
    /// Recolors looks by moving hue and scaling saturation and value, so shading and alpha of the
    /// vanilla looks survive.
    /// </summary>
    internal readonly struct ColorShift {
        /// <summary>
        /// The hue of the vanilla looks, so hues are shifted relative to it.
        /// </summary>
        private const float VanillaHue = 0.575f;

        private static readonly int RemapTexProperty = Shader.PropertyToID("_RemapTex"), TintColorProperty = Shader.PropertyToID("_TintColor");

        private readonly Color target;

        /// <summary>
        /// How far the target's hue is from <see cref="VanillaHue"/>.
        /// </summary>
        private readonly float hueOffset;

        private readonly float saturation, value;

        public ColorShift(Color target) {
            this.target = target;

            Color.RGBToHSV(target, out float hue, out saturation, out value);

            // Example: a pure green target has hue 1/3, so its offset is about -0.242, which moves
            // the vanilla hue 0.575 onto green.
            hueOffset = hue - VanillaHue;
        }

        /// <summary>
        /// Apply this shift to <paramref name="color"/>: keep its alpha, scale its saturation and value by the target's, and move its hue by the target's offset.
        /// </summary>
        public Color Apply(Color color) {
            Color.RGBToHSV(color, out float hue, out float colorSaturation, out float colorValue);

            // Repeat wraps the hue into 0 to 1, so a hue of 0.9 plus an offset of 0.3 becomes 0.2
            // rather than 1.2.
            Color shifted = Color.HSVToRGB(Mathf.Repeat(hue + hueOffset, 1f), colorSaturation * saturation, colorValue * value);
            // RGBToHSV drops alpha, so it is copied back by hand.
            shifted.a = color.a;

            return shifted;
        }

        /// <summary>
        /// Apply this shift to every color key of <paramref name="gradient"/>; its alpha keys are kept.
        /// </summary>
        public Gradient Apply(Gradient gradient) {
            // colorKeys returns a copy, so editing it leaves the source gradient untouched.
            GradientColorKey[] colorKeys = gradient.colorKeys;

            for(int i = 0; i < colorKeys.Length; i++) colorKeys[i].color = Apply(colorKeys[i].color);

            // A new gradient is built so the vanilla gradient recorded for restoring stays as it
            // was.
            Gradient shifted = new Gradient() { mode = gradient.mode };
            shifted.SetKeys(colorKeys, gradient.alphaKeys);

            return shifted;
        }

        /// <summary>
        /// Apply this shift to every gradient of <paramref name="gradient"/>.
        /// </summary>
        public MinMaxGradient Apply(MinMaxGradient gradient) => gradient.mode switch {
            ParticleSystemGradientMode.Color => new MinMaxGradient(Apply(gradient.color)),
            ParticleSystemGradientMode.TwoColors => new MinMaxGradient(Apply(gradient.colorMin), Apply(gradient.colorMax)),
            ParticleSystemGradientMode.Gradient => new MinMaxGradient(Apply(gradient.gradient)),
            ParticleSystemGradientMode.TwoGradients => new MinMaxGradient(Apply(gradient.gradientMin), Apply(gradient.gradientMax)),
            _ => new MinMaxGradient(Apply(gradient.gradient)) { mode = ParticleSystemGradientMode.RandomColor },
        };

        /// <summary>
        /// An instance of <paramref name="material"/> with its ramp and tint shifted by this. Created and cached on first use.
        /// </summary>
        public Material GetMaterial(Material material) {
            // The key includes the target color, so each configured color gets its own clone, and
            // changing the color adds new entries instead of replacing old ones.
            if(!materials.TryGetValue((material, target), out Material clone)) {
                clone = new Material(material);
                // Kept from being unloaded as unused, since the cache still refers to it between
                // uses.
                clone.hideFlags = HideFlags.DontUnloadUnusedAsset;

                clone.SetTexture(RemapTexProperty, GetRamp(material.GetTexture(RemapTexProperty)));
                clone.SetColor(TintColorProperty, Apply(material.GetColor(TintColorProperty)));

                materials.Add((material, target), clone);
            }

            return clone;
        }

        /// <summary>
        /// An instance of <paramref name="ramp"/> with its colors shifted by this. Created and cached on first use. Ramps may be non-readable, so the pixels are copied out through a render texture.
        /// </summary>
        private Texture2D GetRamp(Texture ramp) {
            if(!ramps.TryGetValue((ramp, target), out Texture2D clone)) {
                // The active render texture is saved and put back, so rendering elsewhere is not
                // left pointing at the temporary one.
                RenderTexture previous = RenderTexture.active;

                // An sRGB ARGB32 target keeps the copied pixels in the same color space the ramp
                // is read in.
                RenderTexture temporary = RenderTexture.GetTemporary(ramp.width, ramp.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                Graphics.Blit(ramp, temporary);

                RenderTexture.active = temporary;

                clone = new Texture2D(ramp.width, ramp.height, TextureFormat.RGBA32, ramp.mipmapCount > 1);
                // ReadPixels reads from the active render texture, so it must run while the
                // temporary one is active.
                clone.ReadPixels(new Rect(0, 0, ramp.width, ramp.height), 0, 0);

                RenderTexture.active = previous;
                RenderTexture.ReleaseTemporary(temporary);

                Color[] pixels = clone.GetPixels();
                for(int i = 0; i < pixels.Length; i++) pixels[i] = Apply(pixels[i]);

                clone.SetPixels(pixels);
                // Without Apply the edited pixels stay on the CPU side and the GPU keeps the
                // unshifted copy.
                clone.Apply();

                clone.wrapMode = ramp.wrapMode;
                clone.filterMode = ramp.filterMode;
                clone.hideFlags = HideFlags.DontUnloadUnusedAsset;

                ramps.Add((ramp, target), clone);
            }

            return clone;
        }

        /// <summary>
        /// Static caches shared by every shift, keyed by source and target color; entries are never
        /// removed.
        /// </summary>
        private static readonly Dictionary<(Material, Color), Material> materials = new Dictionary<(Material, Color), Material>();
        private static readonly Dictionary<(Texture, Color), Texture2D> ramps = new Dictionary<(Texture, Color), Texture2D>();
    }
}
