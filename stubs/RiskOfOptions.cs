// Stand-in for the Risk of Options mod, which no registry serves: it keeps the options page that a
// plugin gives it, and changing an option on the page sets its config entry.
using BepInEx.Configuration;
using RiskOfOptions.Options;
using System.Collections.Generic;
using UnityEngine;

namespace RiskOfOptions {
    public static class ModSettingsManager {
        public static string description;
        public static Sprite icon;
        public static readonly List<BaseOption> options = new List<BaseOption>();

        public static void SetModDescription(string description) => ModSettingsManager.description = description;

        public static void SetModIcon(Sprite icon) => ModSettingsManager.icon = icon;

        public static void AddOption(BaseOption option) => options.Add(option);
    }
}

namespace RiskOfOptions.Options {
    public abstract class BaseOption {
        public abstract ConfigEntryBase Entry { get; }
    }

    public abstract class ConfigOption<T> : BaseOption {
        private readonly ConfigEntry<T> entry;

        protected ConfigOption(ConfigEntry<T> entry) => this.entry = entry;

        public override ConfigEntryBase Entry => entry;

        /// <summary>
        /// What the page shows; setting it is the player changing the option.
        /// </summary>
        public T Value { get => entry.Value; set => entry.Value = value; }
    }

    public class ColorOption : ConfigOption<Color> {
        public ColorOption(ConfigEntry<Color> entry) : base(entry) { }
    }

    public class CheckBoxOption : ConfigOption<bool> {
        public CheckBoxOption(ConfigEntry<bool> entry) : base(entry) { }
    }
}
