/*
 * Runs the outline pre-render pass for a viewer's camera and reads back which bodies got a
 * highlight and in what colour. Bodies the viewer's master owns get the own colour, and other
 * Player-team bodies with an owner or without one get the teammate colour. Players, the viewer,
 * enemies, cloaked bodies and bodies with hidden renderers or an existing Highlight get none.
 * Turning the OutlineAllies option off must stop the pass from running at all.
 */
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using UnityEngine;
using Xunit;

namespace AllyClarity.Tests {
    public class OutlineTests {
        private static readonly CharacterMaster viewerMaster = Loaded.Viewer.master;

        /// <summary>
        /// Runs one frame's pass for a viewer, and gives the outline of each body: null for none.
        /// </summary>
        private static Color?[] Outlines(CharacterMaster viewer, params CharacterBody[] bodies) {
            OutlineHighlight outline = Host.Camera(viewer);
            outline.OnPreRender();
            // SingleOrDefault yields null when no highlight belongs to the body, and it throws if
            // there are two, so a body outlined twice also fails.
            return bodies.Select(body => outline.highlights.Where(h => h.renderer.gameObject == body.gameObject).Select(h => (Color?)h.color).SingleOrDefault()).ToArray();
        }

        [Fact]
        public void OutlinesVisibleAlliedSummonsInTheirOwnersColors() {
            CharacterBody teammate = Host.Body("teammate", TeamIndex.Player, player: true);
            CharacterBody drone = Host.Body("drone", TeamIndex.Player, viewerMaster);
            CharacterBody cloaked = Host.Body("cloaked drone", TeamIndex.Player, viewerMaster);
            // This drone is owned by the viewer, so its cloaked visibility is the only thing that
            // keeps it from the own colour.
            cloaked.gameObject.GetComponent<CharacterModel>().visibility = VisibilityLevel.Cloaked;

            Color?[] outlines = Outlines(viewerMaster, drone, Host.Body("teammate's drone", TeamIndex.Player, teammate.master), Host.Body("turret", TeamIndex.Player), teammate, Loaded.Viewer, Host.Body("enemy", TeamIndex.Monster), cloaked);

            // The ownerless turret gets the teammate colour, while the players (the teammate and
            // the viewer) get no outline.
            Assert.Equal(new Color?[] { Loaded.OwnColor, Loaded.TeammateColor, Loaded.TeammateColor, null, null, null, null }, outlines);
        }

        [Fact]
        public void SkipsHiddenRenderersAndHighlightedModels() {
            // All four are ownerless Player-team bodies, which would otherwise get the teammate
            // colour, so each null comes only from its own hidden state.
            CharacterBody ignoresOverlays = Host.Body("ignores overlays", TeamIndex.Player);
            ignoresOverlays.gameObject.GetComponent<CharacterModel>().baseRendererInfos[0].ignoreOverlays = true;
            CharacterBody disabled = Host.Body("disabled", TeamIndex.Player);
            disabled.gameObject.GetComponent<Renderer>().enabled = false;
            CharacterBody inactive = Host.Body("inactive", TeamIndex.Player);
            inactive.gameObject.SetActive(false);
            CharacterBody highlighted = Host.Body("highlighted", TeamIndex.Player);
            highlighted.gameObject.AddComponent<Highlight>().isOn = true;

            Assert.All(Outlines(viewerMaster, ignoresOverlays, disabled, inactive, highlighted), outline => Assert.Null(outline));
        }

        [Fact]
        public void AViewerWithoutAMasterSeesEveryAllyInTheTeammateColor() {
            // With no viewer master, even the viewer's own drone gets the teammate colour rather
            // than the own colour.
            Assert.Equal(new Color?[] { Loaded.TeammateColor }, Outlines(null, Host.Body("drone", TeamIndex.Player, viewerMaster)));
        }

        [Fact]
        public void UntickingOutlineAlliesReleasesTheRequestSoThePassDoesNotRun() {
            // Index 2 is OutlineAllies, per the option order pinned in LoadTests.
            CheckBoxOption outlineAllies = (CheckBoxOption)ModSettingsManager.options[2];
            int passes = 0;
            // Counts how often the pre-render event fires, which is 0 while the option is off and
            // 1 once it is back on.
            void Count(OutlineHighlight _) => passes++;
            OutlineHighlight.onPreRenderOutlineHighlight += Count;
            try {
                outlineAllies.Value = false;
                Host.Camera(viewerMaster).OnPreRender();
                Assert.Equal(0, passes);

                outlineAllies.Value = true;
                Host.Camera(viewerMaster).OnPreRender();
                Assert.Equal(1, passes);
            }
            finally {
                // Puts the option back and unsubscribes even on failure, so the static event stops
                // counting in later tests.
                outlineAllies.Value = true;
                OutlineHighlight.onPreRenderOutlineHighlight -= Count;
            }
        }
    }
}
