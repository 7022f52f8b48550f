// Stand-in for the BepInEx mod loader: the plug-in attribute, its base class with Config and Logger,
// the config file and the log. A plug-in's config is one file named after its GUID in the working
// folder, with "[section]" and "key = value" lines; it is read when the plug-in is created and
// written whenever a value is bound or set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(info.GUID + ".cfg");
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section, Key, Description;
        internal abstract string Text { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile _file;
        private T _value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            _file = file;
            _value = value;
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                // Every set saves the whole file, even when the value is unchanged. BepInEx
                // ignores a set to an equal value and raises SettingChanged before saving, which
                // this stub does not.
                _file.Save();
            }
        }

        internal override string Text => Convert.ToString(_value, CultureInfo.InvariantCulture);
    }

    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _stored = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (eq > 0 && !line.StartsWith("#"))
                    _stored[section + "/" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>Returns the entry with its stored value, or the default when the file has none.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = _entries.Find(e => e.Section == section && e.Key == key) as ConfigEntry<T>;
            if (entry != null) return entry;
            T value = defaultValue;
            // A stored value that doesn't parse throws here, while BepInEx logs a warning and
            // keeps the default.
            if (_stored.TryGetValue(section + "/" + key, out var text))
                value = typeof(T).IsEnum
                    ? (T)Enum.Parse(typeof(T), text, true)
                    : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            entry = new ConfigEntry<T>(this, value) { Section = section, Key = key, Description = description };
            _entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save()
        {
            var sections = new List<string>();
            _entries.ForEach(e => { if (!sections.Contains(e.Section)) sections.Add(e.Section); });
            using var writer = new StreamWriter(_path);
            foreach (var section in sections)
            {
                writer.WriteLine("[" + section + "]");
                writer.WriteLine();
                foreach (var entry in _entries.FindAll(e => e.Section == section))
                {
                    writer.WriteLine("## " + entry.Description);
                    writer.WriteLine(entry.Key + " = " + entry.Text);
                    writer.WriteLine();
                }
            }
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine("[Info   :" + SourceName + "] " + data);
    }
}
