// Stand-in for the BepInEx mod loader's plug-in API: the plug-in attribute, the base class that
// hands a plug-in its logger and its settings file before Awake, a console logger, and a settings
// file that reads a user's edits and writes missing keys with their defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version argument is not kept here, while the real attribute exposes it as Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string source;

        public ManualLogSource(string sourceName) { source = sourceName; }

        public void LogInfo(object data) { Write("Info", data); }
        public void LogWarning(object data) { Write("Warning", data); }
        public void LogError(object data) { Write("Error", data); }

        void Write(string level, object data)
        {
            Console.WriteLine("[" + level + " : " + source + "] " + data);
        }
    }
}

namespace BepInEx.Configuration
{
    // Lines of "[Section]", "## description" and "Key = value". A key already in the file keeps
    // the file's value; a missing one is written with its default.
    public class ConfigFile
    {
        readonly string path;
        readonly List<string> lines = new List<string>();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (File.Exists(path)) lines.AddRange(File.ReadAllLines(path));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            string text = Find(section, key);
            T value = defaultValue;
            // A value from the file goes through Convert.ChangeType, which cannot turn a string
            // into an enum, unlike BepInEx's own converter. Each call also builds a new entry,
            // where BepInEx returns the entry already bound to that section and key.
            if (text == null)
                Add(section, key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture),
                    configDescription.Description);
            else
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return new ConfigEntry<T>(value, configDescription.AcceptableValues);
        }

        string Find(string section, string key)
        {
            string current = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2);
                else if (current == section && !line.StartsWith("#") && eq > 0 && line.Substring(0, eq).Trim() == key)
                    return line.Substring(eq + 1).Trim();
            }
            return null;
        }

        void Add(string section, string key, string value, string description)
        {
            int at = lines.FindIndex(l => l.Trim() == "[" + section + "]") + 1;
            if (at == 0)
            {
                lines.Add("[" + section + "]");
                at = lines.Count;
            }
            // After the section's last line, before the next section.
            while (at < lines.Count && !lines[at].TrimStart().StartsWith("[")) at++;
            lines.InsertRange(at, new[] { "## " + description, key + " = " + value, "" });
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines);
        }
    }

    public sealed class ConfigEntry<T>
    {
        readonly T value;
        readonly AcceptableValueBase acceptable;

        internal ConfigEntry(T value, AcceptableValueBase acceptable)
        {
            this.value = value;
            this.acceptable = acceptable;
        }

        // Clamped when it is read.
        public T Value { get { return acceptable == null ? value : (T)acceptable.Clamp(value); } }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        readonly T min;
        readonly T max;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            min = minValue;
            max = maxValue;
        }

        public override object Clamp(object value)
        {
            if (min.CompareTo(value) > 0) return min;
            return max.CompareTo(value) < 0 ? max : value;
        }
    }
}
