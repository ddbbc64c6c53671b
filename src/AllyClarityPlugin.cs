/*
 * Plugin entry point: Awake stores the logger, binds the config, installs the outline, ping and
 * Genesis Loop hooks, and registers the settings only when Risk of Options is loaded.
 */
using BepInEx;
using BepInEx.Logging;
using AllyClarity.Hooks;

namespace AllyClarity {
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(RiskOfOptionsCompat.Guid, BepInDependency.DependencyFlags.SoftDependency)]
    public sealed class AllyClarityPlugin : BaseUnityPlugin {
        public const string PluginGUID = "zalvomex.AllyClarity", PluginName = "AllyClarity", PluginVersion = "1.0.0";

        internal static ManualLogSource Log { get; private set; }

        private void Awake() {
            Log = Logger;

            // Must run before the hooks, because OutlineHooks.Init reads OutlineAllies
            // immediately.
            PluginConfig.Init(Config);

            OutlineHooks.Init(this);
            PingHooks.Init();
            GenesisLoopHooks.Init();

            if(RiskOfOptionsCompat.IsInstalled) RiskOfOptionsCompat.Init();
        }
    }
}
