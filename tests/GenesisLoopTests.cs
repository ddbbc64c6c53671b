/*
 * Checks how the plugin recolours the Genesis Loop nova and how its hue shift works. The first two
 * tests build charge states and nova explosions for an ally owned by the viewer and for an enemy.
 * Host.Looks reduces each effect to its particle colour, light colour, material and screen-tint
 * flag, and the tests compare those against a fixed vanilla tuple. The remaining tests call
 * ColorShift directly on colours, particle gradients and materials. All tests share the plugin and
 * viewer that Loaded sets up once.
 */
using EntityStates.VagrantNovaItem;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;
using static UnityEngine.ParticleSystem;

namespace AllyClarity.Tests {
    public class GenesisLoopTests {
        private static readonly Color Green = new Color(0f, 1f, 0f);
        /// <summary>
        /// Host.Looks is expected to report this for an effect that was left alone: both colours
        /// vanilla blue, the stock nova material, and the screen tint still on.
        /// </summary>
        private static readonly (Color, Color, Material, bool) Vanilla = (Host.VanillaBlue, Host.VanillaBlue, Host.NovaMaterial, true);

        /// <summary>
        /// Colours are compared by hue alone, rounded to 3 decimals, because the shift moves hue
        /// and the tests assert nothing about saturation or value.
        /// </summary>
        private static float Hue(Color color) {
            Color.RGBToHSV(color, out float hue, out _, out _);
            return hue;
        }

        private static void AssertInOwnColor(GameObject nova) {
            (Color particles, Color light, Material material, bool screenTint) = Host.Looks(nova);
            // A recoloured effect must have the own colour's hue in all three places: the particle
            // colour, the light colour and the material's tint. Its screen tint must also be
            // switched off.
            Assert.All(new[] { particles, light, material.GetColor(Host.TintColor) }, color => Assert.Equal(Hue(Loaded.OwnColor), Hue(color), 3));
            Assert.False(screenTint);
        }

        [Fact]
        public void AnAllysGenesisLoopIsInTheOwnColorAndAnEnemysAndAReusedOneVanilla() {
            // The ally is a drone owned by the viewer's master. The enemy is an ownerless
            // Monster-team body.
            CharacterBody ally = Host.Body("drone", TeamIndex.Player, Loaded.Viewer.master), enemy = Host.Body("enemy", TeamIndex.Monster);

            ChargeState allyCharge = Host.Charge(ally), enemyCharge = Host.Charge(enemy);
            AssertInOwnColor(allyCharge.chargeVfxInstance);
            AssertInOwnColor(allyCharge.areaIndicatorVfxInstance);
            Assert.Equal((Vanilla, Vanilla), (Host.Looks(enemyCharge.chargeVfxInstance), Host.Looks(enemyCharge.areaIndicatorVfxInstance)));

            // One EffectComponent is exploded for the ally and then again for the enemy. The
            // second result must be vanilla, so a recolour cannot stay on a reused effect.
            EffectComponent explosion = Host.Effect(Host.NovaIndex);
            AssertInOwnColor(Host.Explode(explosion, ally));
            Assert.Equal(Vanilla, Host.Looks(Host.Explode(explosion, enemy)));
        }

        [Fact]
        public void AnAllysEffectsStayVanillaWithAllyGenesisLoopOffOrWhenNotTheNova() {
            CharacterBody ally = Host.Body("drone", TeamIndex.Player, Loaded.Viewer.master);

            // With restores the entry in a finally block, so a failed assertion here still leaves
            // the option on for later tests.
            Loaded.With(PluginConfig.AllyGenesisLoop, false, () => {
                Assert.Equal(Vanilla, Host.Looks(Host.Charge(ally).chargeVfxInstance));
                Assert.Equal(Vanilla, Host.Looks(Host.Explode(Host.Effect(Host.NovaIndex), ally)));
            });
            // The option is on again here, but the effect is registered under a new index rather
            // than the nova's, so it must stay vanilla.
            Assert.Equal(Vanilla, Host.Looks(Host.Explode(Host.Effect(EffectCatalog.Register(new GameObject("other effect"))), ally)));
        }

        [Fact]
        public void ColorShiftMovesTheVanillaHueOntoTheTargetsWrappingPastOneAndKeepsAlpha() {
            // The shift adds green's hue minus the vanilla hue, so vanilla blue lands exactly on
            // 1/3. The 0.5 alpha passes through unchanged.
            Color shifted = new ColorShift(Green).Apply(new Color(Host.VanillaBlue.r, Host.VanillaBlue.g, Host.VanillaBlue.b, 0.5f));
            Assert.Equal(1f / 3f, Hue(shifted), 3);
            Assert.Equal(0.5f, shifted.a);

            // 0.9 moved by 0.9 - 0.575 is 1.225, which wraps to 0.225.
            Color purple = Color.HSVToRGB(0.9f, 1f, 1f);
            Assert.Equal(0.225f, Hue(new ColorShift(purple).Apply(purple)), 3);
        }

        [Fact]
        public void ColorShiftKeepsEachMinMaxGradientMode() {
            ColorShift shift = new ColorShift(Green);
            Gradient gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Host.VanillaBlue, 0f) }, new[] { new GradientAlphaKey(1f, 0f) });
            // The sources cover Color, TwoColors, Gradient, TwoGradients and RandomColor.
            // RandomColor is set after construction from a single gradient.
            MinMaxGradient[] sources = { new MinMaxGradient(Host.VanillaBlue), new MinMaxGradient(Host.VanillaBlue, Host.VanillaBlue), new MinMaxGradient(gradient),
                new MinMaxGradient(gradient, gradient), new MinMaxGradient(gradient) { mode = ParticleSystemGradientMode.RandomColor } };

            foreach(MinMaxGradient source in sources) {
                MinMaxGradient shifted = shift.Apply(source);
                Assert.Equal(source.mode, shifted.mode);

                bool colors = source.mode == ParticleSystemGradientMode.Color || source.mode == ParticleSystemGradientMode.TwoColors;
                // Colour modes carry the result in colorMax, while gradient modes carry it in the
                // first key of gradientMax.
                Assert.Equal(1f / 3f, Hue(colors ? shifted.colorMax : shifted.gradientMax.colorKeys[0].color), 3);
            }
            // The source gradient's key is unchanged, so Apply must build a new gradient instead
            // of editing the shared one.
            Assert.Equal(Host.VanillaBlue, gradient.colorKeys[0].color);
        }

        [Fact]
        public void ColorShiftGivesOneCachedMaterialPerMaterialAndColorWithItsRampShifted() {
            // The second pixel differs from vanilla blue in hue, saturation and value, which
            // checks that every ramp pixel is shifted.
            Texture2D ramp = new Texture2D(2, 1, TextureFormat.RGBA32, false);
            Color[] pixels = { Host.VanillaBlue, Color.HSVToRGB(0.6f, 0.5f, 0.5f) };
            ramp.SetPixels(pixels);
            Material source = new Material();
            source.SetTexture(Host.RemapTex, ramp);
            source.SetColor(Host.TintColor, Host.VanillaBlue);
            ColorShift green = new ColorShift(Green);

            Material clone = green.GetMaterial(source);
            // A separate ColorShift built from the same colour returns the same instance, so the
            // cache is keyed by material and colour rather than by shift object.
            Assert.Same(clone, new ColorShift(Green).GetMaterial(source));
            Assert.NotSame(clone, new ColorShift(new Color(1f, 0f, 0f)).GetMaterial(source));
            // A copy of the material gets its own clone, so the key is the material instance, not
            // its contents.
            Assert.NotSame(clone, green.GetMaterial(new Material(source)));

            Assert.Equal(pixels.Select(green.Apply), ((Texture2D)clone.GetTexture(Host.RemapTex)).GetPixels());
            Assert.Equal(green.Apply(Host.VanillaBlue), clone.GetColor(Host.TintColor));
            // The source keeps its own ramp and tint; only the clone is shifted.
            Assert.Equal((ramp, Host.VanillaBlue), (source.GetTexture(Host.RemapTex), source.GetColor(Host.TintColor)));
        }
    }
}
