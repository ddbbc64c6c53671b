// Stand-in for the BepInEx mod loader, which no registry serves: the plugin base, its attributes, its log
// and its config, kept in memory, and the loader's list of installed plugins, which the host fills.
using BepInEx.Configuration;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute {
        /// <summary>
        /// BepInEx's attribute keeps the GUID, name and version as properties; this stub drops all
        /// three.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class PluginInfo { }

    public abstract class BaseUnityPlugin : MonoBehaviour {
        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; } = new ConfigFile();

        protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().Name);
    }
}

namespace BepInEx.Bootstrap {
    public static class Chainloader {
        /// <summary>
        /// The installed plugins by GUID.
        /// </summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging {
    public class ManualLogSource {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogError(object data) => Console.Error.WriteLine($"[Error: {sourceName}] {data}");
    }
}

namespace BepInEx.Configuration {
    public class ConfigFile {
        /// <summary>
        /// Unlike BepInEx, whose Bind returns the entry already bound to the same section and key
        /// and saves values to a config file, this stub makes a new entry on every call, keeps it
        /// only in memory and ignores the description.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => new ConfigEntry<T>(new ConfigDefinition(section, key), defaultValue);
    }

    public class ConfigDefinition {
        public string Key { get; }

        public ConfigDefinition(string section, string key) => Key = key;
    }

    public abstract class ConfigEntryBase {
        public ConfigDefinition Definition { get; }
        public abstract object BoxedValue { get; }

        protected ConfigEntryBase(ConfigDefinition definition) => Definition = definition;
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase {
        private T value;

        public event EventHandler SettingChanged;

        public ConfigEntry(ConfigDefinition definition, T defaultValue) : base(definition) => value = defaultValue;

        public override object BoxedValue => value;

        /// <summary>
        /// Raises <see cref="SettingChanged"/> when the value changes.
        /// </summary>
        public T Value {
            get => value;
            set {
                if(EqualityComparer<T>.Default.Equals(this.value, value)) return;

                this.value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
