using RoR2;
using UnityEngine;

namespace AllyClarity {
    internal static class AllyUtil {
        /// <summary>
        /// Any body on the player team counts, whether a player, a summon or an ally nobody owns.
        /// </summary>
        public static bool IsAlly(CharacterBody body) => body.teamComponent.teamIndex == TeamIndex.Player;

        /// <summary>
        /// The color <paramref name="body"/> should get when seen by <paramref name="viewerMaster"/>.
        /// </summary>
        public static Color GetColor(CharacterBody body, CharacterMaster viewerMaster) => IsOwn(body, viewerMaster) ? PluginConfig.OwnColor.Value : PluginConfig.TeammateColor.Value;

        /// <summary>
        /// Is <paramref name="body"/> the viewer's own body, or something the viewer owns? False if the viewer has no master, because then nothing is the viewer's own.
        /// </summary>
        private static bool IsOwn(CharacterBody body, CharacterMaster viewerMaster) {
            CharacterMaster master = body.master;

            // Only one level of ownership is checked: a minion of the viewer's minion gets the
            // teammate color.
            return master && viewerMaster && (master == viewerMaster || master.minionOwnership.ownerMaster == viewerMaster);
        }
    }
}
