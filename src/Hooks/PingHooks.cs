/*
 * Makes pings on allied characters read as ally pings through two hooks on RebuildPing. The On
 * hook runs after the vanilla rebuild and replaces the enemy visuals and colors with the ally
 * color. The IL hook rewrites the chat line token. Both decide through TryGetAllyColor, so they
 * act only when AllyPings is on and the pinged body is on the player team.
 */
using MonoMod.Cil;
using RoR2;
using RoR2.UI;
using System;
using UnityEngine;
using static Mono.Cecil.Cil.OpCodes;
using UnityEngine.UI;

namespace AllyClarity.Hooks {
    internal static class PingHooks {
        public static void Init() {
            On.RoR2.UI.PingIndicator.RebuildPing += PingIndicator_RebuildPing;

            IL.RoR2.UI.PingIndicator.RebuildPing += PingIndicator_RebuildPing;
        }

        /// <summary>
        /// Runs after the vanilla rebuild, so the ally overrides are what's left standing: the enemy prefab, the combat icon, the enemy colors.
        /// </summary>
        private static void PingIndicator_RebuildPing(On.RoR2.UI.PingIndicator.orig_RebuildPing orig, PingIndicator self) {
            orig(self);

            if(self.pingType != PingIndicator.PingType.Enemy || !TryGetAllyColor(self, out Color color)) return;

            foreach(GameObject enemyPing in self.enemyPingGameObjects) enemyPing.SetActive(false);
            foreach(GameObject defaultPing in self.defaultPingGameObjects) defaultPing.SetActive(true);

            self.activeColor = color;
            self.pingColor = color;

            // The multiply tints the base text color, so a white base becomes exactly the ally
            // color, alpha included.
            self.pingText.color = self.textBaseColor * color;
        }

        /// <summary>
        /// Swaps the chat line's "wants to attack" for one that says an ally was pinged.
        /// </summary>
        private static void PingIndicator_RebuildPing(ILContext il) {
            ILCursor c = new ILCursor(il);

            if(!c.TryGotoNext(MoveType.After, x => x.MatchLdstr("PLAYER_PING_ENEMY"))) {
                AllyClarityPlugin.Log.LogError($"IL hook {il.Method.Name} failed: PLAYER_PING_ENEMY not found. Pings on allies keep the chat line \"wants to attack\" until AllyClarity is updated.");
                return;
            }

            // The token string is already on the stack; pushing this PingIndicator lets
            // GetChatLine take both and leave its returned string in the token's place.
            c.Emit(Ldarg_0);
            c.EmitDelegate<Func<string, PingIndicator, string>>(GetChatLine);
        }

        private static string GetChatLine(string enemyToken, PingIndicator ping) {
            if(!TryGetAllyColor(ping, out Color color)) return enemyToken;

            // The doubled braces produce a literal {0} and {1}, so the returned line keeps the
            // same placeholders as a format string.
            return $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>{{0}} pinged an ally: {{1}}.</color>";
        }

        private static bool TryGetAllyColor(PingIndicator ping, out Color color) {
            CharacterBody body = ping.pingTarget.GetComponent<CharacterBody>();

            if(!PluginConfig.AllyPings.Value || !AllyUtil.IsAlly(body)) {
                color = default;
                return false;
            }

            // The first local user is the viewer, so in split screen the own-or-teammate choice
            // follows that user.
            color = AllyUtil.GetColor(body, LocalUserManager.GetFirstLocalUser().cachedMaster);
            return true;
        }
    }
}
