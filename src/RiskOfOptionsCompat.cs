/*
 * Registers the plugin's description, icon and settings with Risk of Options, the soft dependency
 * named by Guid. IsInstalled checks the chainloader for that GUID, and Init should be called only
 * when it is true, as the plugin's Awake does.
 */
using BepInEx.Bootstrap;
using RiskOfOptions;
using RiskOfOptions.Options;
using System.Runtime.CompilerServices;

namespace AllyClarity {
    internal static class RiskOfOptionsCompat {
        public const string Guid = "com.rune580.riskofoptions";

        private const string IconResource = "AllyClarity.icon.png";

        public static bool IsInstalled => Chainloader.PluginInfos.ContainsKey(Guid);

        /// <summary>
        /// Kept out of <see cref="AllyClarityPlugin"/> so the plugin still loads without Risk of Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init() {
            ModSettingsManager.SetModDescription("Tells your allies from enemies: outlines allied summons and marks pinged allies as allies, in one color for you and your summons and one for your teammates, and shows allies' Genesis Loop in your color instead of the Wandering Vagrant's blue. Everything is local: only you see it, and nobody else needs the mod.");
            ModSettingsManager.SetModIcon(EmbeddedSprites.Load(IconResource));

            // Each option wraps the same ConfigEntry that the hooks read, so changes made in the
            // menu take effect through those entries.
            ModSettingsManager.AddOption(new ColorOption(PluginConfig.OwnColor));
            ModSettingsManager.AddOption(new ColorOption(PluginConfig.TeammateColor));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.OutlineAllies));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.AllyPings));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.AllyGenesisLoop));
        }
    }
}
