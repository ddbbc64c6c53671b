using RoR2;
using UnityEngine;
using Xunit;

// The hooks are static, so the plugin is loaded once and the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AllyClarity.Tests {
    /// <summary>
    /// The plugin as the example loads it, with the viewer as the first local user.
    /// </summary>
    internal static class Loaded {
        public static readonly CharacterBody Viewer;

        static Loaded() {
            Host.Load();
            Viewer = Host.Body("viewer", TeamIndex.Player, player: true);
            Host.View(Viewer.master);
        }

        public static Color OwnColor => PluginConfig.OwnColor.Value;
        public static Color TeammateColor => PluginConfig.TeammateColor.Value;

        /// <summary>
        /// Sets an entry for one test and puts it back after.
        /// </summary>
        public static void With<T>(BepInEx.Configuration.ConfigEntry<T> entry, T value, Action test) {
            T previous = entry.Value;
            entry.Value = value;
            try { test(); }
            finally { entry.Value = previous; }
        }
    }
}
