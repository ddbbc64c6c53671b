/*
 * Checks the Risk of Options page the plugin registers on load: its description, a 32×32 icon, and
 * five options in a fixed order with their defaults. It also checks that changing an option on
 * that page reaches PluginConfig. The second test loads a separate copy of the plugin in its own
 * AssemblyLoadContext and checks that its options list stays empty.
 */
using RiskOfOptions;
using RiskOfOptions.Options;
using System.Collections;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

namespace AllyClarity.Tests {
    public class LoadTests {
        [Fact]
        public void LoadShowsTheOptionsPageWhoseChangesThePluginReads() {
            // Reading Loaded.Viewer runs Loaded's static constructor, which loads the plugin
            // before ModSettingsManager is read.
            _ = Loaded.Viewer;

            Assert.StartsWith("Tells your allies from enemies", ModSettingsManager.description);
            Assert.Equal((32, 32), (ModSettingsManager.icon.texture.width, ModSettingsManager.icon.texture.height));
            // Each string is the option's type name, key and boxed value. The order asserted here
            // fixes the indices used below and in OutlineTests.
            Assert.Equal(new[] { "ColorOption OwnColor = RGBA(0.300, 1.000, 0.300, 1.000)", "ColorOption TeammateColor = RGBA(0.450, 0.800, 1.000, 1.000)", "CheckBoxOption OutlineAllies = True",
                "CheckBoxOption AllyPings = True", "CheckBoxOption AllyGenesisLoop = True" }, ModSettingsManager.options.Select(option => $"{option.GetType().Name} {option.Entry.Definition.Key} = {option.Entry.BoxedValue}"));

            ColorOption teammateColor = (ColorOption)ModSettingsManager.options[1];
            CheckBoxOption allyPings = (CheckBoxOption)ModSettingsManager.options[3];
            teammateColor.Value = new Color(1f, 0f, 0f);
            allyPings.Value = false;
            try {
                Assert.Equal(new Color(1f, 0f, 0f), PluginConfig.TeammateColor.Value);
                Assert.False(PluginConfig.AllyPings.Value);
            }
            finally {
                teammateColor.Value = new Color(0.45f, 0.8f, 1f);
                allyPings.Value = true;
            }
        }

        [Fact]
        public void WithoutRiskOfOptionsThePluginLoadsAndRegistersNothingThere() {
            // A second copy of the plugin and the stand-ins, whose static state starts empty: Risk of Options isn't installed there.
            AssemblyLoadContext fresh = new AssemblyLoadContext(null);
            // Loading UnityEngine by path into the fresh context gives separate types with their
            // own static fields.
            Assembly stubs = fresh.LoadFromAssemblyPath(typeof(GameObject).Assembly.Location);
            Type plugin = fresh.LoadFromAssemblyPath(typeof(AllyClarityPlugin).Assembly.Location).GetType(typeof(AllyClarityPlugin).FullName);

            object gameObject = Activator.CreateInstance(stubs.GetType(typeof(GameObject).FullName), "BepInEx_Manager", null);
            // AddComponent is called through reflection with the fresh plugin type, because the
            // test's own GameObject type belongs to the default context.
            gameObject.GetType().GetMethod("AddComponent").MakeGenericMethod(plugin).Invoke(gameObject, null);

            // ModSettingsManager is read from the fresh copy's assembly, not from the one the
            // shared plugin filled.
            Assert.Empty((IList)stubs.GetType(typeof(ModSettingsManager).FullName).GetField("options").GetValue(null));
        }
    }
}
