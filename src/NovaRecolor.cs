using System.Collections.Generic;
using UnityEngine;

namespace AllyClarity {
    /// <summary>
    /// Holds what an effect looked like before recoloring, so a pooled effect can be switched
    /// between ally color and vanilla.
    /// </summary>
    internal sealed class NovaRecolor : MonoBehaviour {
        private (ParticleSystem system, ParticleSystem.MinMaxGradient startColor, ParticleSystem.MinMaxGradient colorOverLifetime)[] particleSystems;
        private (Light light, Color color)[] lights;
        private (Renderer renderer, Material[] materials)[] renderers;
        private (Behaviour volume, bool enabled)[] screenTints;
        private bool recolored;

        /// <summary>
        /// Screen tint volumes are matched by type name, because their class is in an assembly the plugin doesn't reference.
        /// </summary>
        private const string PostProcessVolumeType = "UnityEngine.Rendering.PostProcessing.PostProcessVolume";

        /// <summary>
        /// Recolors <paramref name="effect"/> in <paramref name="color"/>. Its vanilla looks are recorded the first time it is recolored, so <see cref="Restore"/> can put them back.
        /// </summary>
        public static void Apply(GameObject effect, Color color) {
            // The vanilla looks are stored only when the component is first added, so a later
            // recolor never records an already recolored state as vanilla.
            if(!effect.TryGetComponent(out NovaRecolor recolor)) {
                recolor = effect.AddComponent<NovaRecolor>();
                recolor.StoreVanillaValues();
            }

            recolor.SetColor(color);
        }

        /// <summary>
        /// Makes <paramref name="effect"/>'s Genesis Loop look like its prefab again, if it's being recolored. No-op otherwise.
        /// </summary>
        public static void Restore(GameObject effect) {
            if(effect.TryGetComponent(out NovaRecolor recolor) && recolor.recolored) recolor.SetVanillaValues();
        }

        /// <summary>
        /// Records the colors, materials and screen tints of this object's children.
        /// </summary>
        private void StoreVanillaValues() {
            // Inactive children are included, so parts switched on later are recolored and
            // restored too.
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
            particleSystems = new (ParticleSystem, ParticleSystem.MinMaxGradient, ParticleSystem.MinMaxGradient)[particles.Length];
            for(int i = 0; i < particles.Length; i++) particleSystems[i] = (particles[i], particles[i].main.startColor, particles[i].colorOverLifetime.color);

            Light[] gameLights = GetComponentsInChildren<Light>(true);
            lights = new (Light, Color)[gameLights.Length];
            for(int i = 0; i < gameLights.Length; i++) lights[i] = (gameLights[i], gameLights[i].color);

            Renderer[] gameRenderers = GetComponentsInChildren<Renderer>(true);
            renderers = new (Renderer, Material[])[gameRenderers.Length];
            // sharedMaterials returns a new array, so this record is not changed when recoloring
            // assigns another array.
            for(int i = 0; i < gameRenderers.Length; i++) renderers[i] = (gameRenderers[i], gameRenderers[i].sharedMaterials);

            List<(Behaviour, bool)> volumes = new List<(Behaviour, bool)>();
            foreach(Behaviour behaviour in GetComponentsInChildren<Behaviour>(true)) {
                if(behaviour.GetType().FullName == PostProcessVolumeType) volumes.Add((behaviour, behaviour.enabled));
            }
            screenTints = volumes.ToArray();
        }

        /// <summary>
        /// Recolors the effect's gradients, lights and materials, and turns off its screen tints.
        /// </summary>
        private void SetColor(Color color) {
            ColorShift shift = new ColorShift(color);

            // Always shifts the stored vanilla values, never the current ones, so recoloring twice
            // does not stack the shift.
            foreach((ParticleSystem system, ParticleSystem.MinMaxGradient startColor, ParticleSystem.MinMaxGradient colorOverLifetime) in particleSystems) {
                ParticleSystem.MainModule main = system.main;
                main.startColor = shift.Apply(startColor);

                ParticleSystem.ColorOverLifetimeModule colorOverLife = system.colorOverLifetime;
                colorOverLife.color = shift.Apply(colorOverLifetime);
            }

            foreach((Light light, Color original) in lights) light.color = shift.Apply(original);

            foreach((Renderer renderer, Material[] vanilla) in renderers) {
                Material[] materials = new Material[vanilla.Length];
                // Empty material slots stay empty.
                for(int i = 0; i < vanilla.Length; i++) materials[i] = vanilla[i] ? shift.GetMaterial(vanilla[i]) : null;

                renderer.sharedMaterials = materials;
            }

            // Screen tints are turned off rather than recolored, so an ally's blast doesn't wash
            // the screen in the enemy blue.
            foreach((Behaviour volume, _) in screenTints) volume.enabled = false;
            recolored = true;
        }

        /// <summary>
        /// Puts back what <see cref="StoreVanillaValues"/> recorded.
        /// </summary>
        private void SetVanillaValues() {
            foreach((ParticleSystem system, ParticleSystem.MinMaxGradient startColor, ParticleSystem.MinMaxGradient colorOverLifetime) in particleSystems) {
                ParticleSystem.MainModule main = system.main;
                main.startColor = startColor;

                ParticleSystem.ColorOverLifetimeModule colorOverLife = system.colorOverLifetime;
                colorOverLife.color = colorOverLifetime;
            }

            foreach((Light light, Color color) in lights) light.color = color;

            foreach((Renderer renderer, Material[] materials) in renderers) renderer.sharedMaterials = materials;

            // Each volume goes back to the enabled state it had when recorded, not simply on.
            foreach((Behaviour volume, bool isEnabled) in screenTints) volume.enabled = isEnabled;
            recolored = false;
        }
    }
}
