using EntityStates.VagrantMonster;
using RoR2;
using UnityEngine;

namespace AllyClarity.Hooks {
    internal static class GenesisLoopHooks {
        /// <summary>
        /// Stays Invalid until the game has loaded, so no effect matches before then.
        /// </summary>
        private static EffectIndex novaEffectIndex = EffectIndex.Invalid;

        public static void Init() {
            RoR2Application.onLoad += RoR2Application_onLoad;

            On.EntityStates.VagrantNovaItem.ChargeState.OnEnter += ChargeState_OnEnter;
            On.RoR2.EffectComponent.Reset += EffectComponent_Reset;
        }

        /// <summary>
        /// The effect catalog is only ready once the game has loaded, so the lookup belongs here, not in <see cref="Init"/>.
        /// </summary>
        private static void RoR2Application_onLoad() {
            novaEffectIndex = EffectCatalog.FindEffectIndexFromPrefab(FireMegaNova.novaEffectPrefab);
        }

        private static Color GetColor() => PluginConfig.OwnColor.Value;

        /// <summary>
        /// A Genesis Loop's blue belongs to the Wandering Vagrant, and the item reuses it, so it otherwise looks like an enemy's.
        /// </summary>
        private static void ChargeState_OnEnter(On.EntityStates.VagrantNovaItem.ChargeState.orig_OnEnter orig, EntityStates.VagrantNovaItem.ChargeState self) {
            orig(self);

            // Only allies' Genesis Loops are recolored; enemies' keep the vanilla blue.
            if(!PluginConfig.AllyGenesisLoop.Value || !self.attachedBody || !AllyUtil.IsAlly(self.attachedBody)) return;

            Color color = GetColor();

            // Both instances are fresh for this charge, so there is nothing to restore in the
            // other case.
            NovaRecolor.Apply(self.chargeVfxInstance, color);
            NovaRecolor.Apply(self.areaIndicatorVfxInstance, color);
        }

        /// <summary>
        /// Recolors the explosion when it goes off on an ally, and puts back its vanilla looks otherwise, since an effect recolored once may be reused.
        /// </summary>
        private static void EffectComponent_Reset(On.RoR2.EffectComponent.orig_Reset orig, EffectComponent self) {
            orig(self);

            // Only the nova explosion is touched; every other pooled effect passes through
            // unchanged.
            if(self.effectIndex != novaEffectIndex) return;

            // The root object may be missing, in which case the explosion gets its vanilla looks.
            GameObject root = self.effectData?.rootObject;

            if(PluginConfig.AllyGenesisLoop.Value && root && root.TryGetComponent(out CharacterBody body) && AllyUtil.IsAlly(body)) {
                NovaRecolor.Apply(self.gameObject, GetColor());
            }
            else NovaRecolor.Restore(self.gameObject);
        }
    }
}
