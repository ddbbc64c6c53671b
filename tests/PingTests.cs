/*
 * Pings bodies as the viewer and checks the last chat line, the ping's three colours, and which of
 * its enemy and default child objects are active. An enemy keeps the game's attack ping. An allied
 * body becomes a default-style ping in its owner-based colour, with a tagged "pinged an ally"
 * line. With AllyPings off, an ally gets the enemy-style ping.
 */
using RoR2;
using RoR2.UI;
using UnityEngine;
using Xunit;

namespace AllyClarity.Tests {
    public class PingTests {
        private static void AssertPing(PingIndicator ping, string chatLine, Color color, bool enemyParts) {
            // Only the last chat line is read, so each AssertPing must follow its own ping
            // directly.
            Assert.Equal(chatLine, Chat.log[^1]);
            Assert.Equal((color, color, color), (ping.activeColor, ping.pingColor, ping.pingText.color));
            Assert.Equal((enemyParts, !enemyParts), (ping.enemyPingGameObjects[0].activeInHierarchy, ping.defaultPingGameObjects[0].activeInHierarchy));
        }

        [Fact]
        public void APingOnAnAllyBecomesAnAllyPingInItsColor() {
            CharacterBody drone = Host.Body("drone", TeamIndex.Player, Loaded.Viewer.master);
            // No owner is passed, so this Player-team body takes the teammate colour despite its
            // name.
            CharacterBody teammateDrone = Host.Body("teammate's drone", TeamIndex.Player);
            PingIndicator enemyPing = Host.Ping(Loaded.Viewer.gameObject, Host.Body("enemy", TeamIndex.Monster).gameObject);
            AssertPing(enemyPing, "viewer wants to attack enemy.", enemyPing.enemyPingColor, true);

            // ToHtmlStringRGB gives six hex digits without alpha, the form the chat colour tag
            // uses.
            AssertPing(Host.Ping(Loaded.Viewer.gameObject, drone.gameObject), $"<color=#{ColorUtility.ToHtmlStringRGB(Loaded.OwnColor)}>viewer pinged an ally: drone.</color>", Loaded.OwnColor, false);
            AssertPing(Host.Ping(Loaded.Viewer.gameObject, teammateDrone.gameObject), $"<color=#{ColorUtility.ToHtmlStringRGB(Loaded.TeammateColor)}>viewer pinged an ally: teammate's drone.</color>", Loaded.TeammateColor, false);
        }

        [Fact]
        public void WithAllyPingsOffAnAllysPingStaysTheGames() {
            CharacterBody drone = Host.Body("drone", TeamIndex.Player, Loaded.Viewer.master);

            Loaded.With(PluginConfig.AllyPings, false, () => {
                PingIndicator ping = Host.Ping(Loaded.Viewer.gameObject, drone.gameObject);
                // With the option off, the game's enemy-style ping is expected: the enemy colour,
                // the attack wording and the enemy parts active.
                AssertPing(ping, "viewer wants to attack drone.", ping.enemyPingColor, true);
            });
        }
    }
}
