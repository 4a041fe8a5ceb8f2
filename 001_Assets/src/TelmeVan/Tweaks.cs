/*
 * Reads named developer overrides from a settings file once, on the first call that touches
 * Overrides, then writes matching values into static members marked with BindAttribute anywhere in
 * the assembly. Get returns the raw string, while GetBool and GetFloat parse it, each falling back
 * to the caller's default. Because binding happens inside that first load, a [Bind] member keeps
 * its declared value until some Tweaks call has been made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace TelmeVan.Development.MCM
{
    /// <summary>
    /// Developer overrides ("tweaks") by name. Overrides come from a plain settings file of "name=value" lines:
    /// the file named by SLINGO_TWEAKS, else tweaks.txt in the persistent data folder. Absent ones give the caller's default.
    /// Statics marked [Bind] take their tweak's value.
    /// </summary>
    public static class Tweaks
    {
        /// <summary>
        /// Marks a static field or property for BindAll. Name, when set, replaces the member name
        /// as the key looked up in the file.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
        public class BindAttribute : Attribute
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        [AttributeUsage(AttributeTargets.Method)]
        public class BindTriggerAttribute : Attribute
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Null until first use. After that the file is not read again, so later edits to it are
        /// not picked up.
        /// </summary>
        private static Dictionary<string, string> overrides;

        private static Dictionary<string, string> Overrides
        {
            get
            {
                if (overrides == null)
                {
                    overrides = new Dictionary<string, string>();
                    string file = Environment.GetEnvironmentVariable("SLINGO_TWEAKS") ?? Path.Combine(Application.persistentDataPath, "tweaks.txt");
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int eq = line.IndexOf('=');
                            // Skips comment lines, lines with no '=' and lines that start with
                            // '='. A line "speed = 1.5" stores key speed with value 1.5, and a
                            // repeated key keeps its last value.
                            if (eq > 0 && !line.TrimStart().StartsWith("#"))
                                overrides[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                        }
                    }
                    // Runs even when no file exists, in which case it finds nothing to set.
                    BindAll();
                }
                return overrides;
            }
        }

        private static void BindAll()
        {
            foreach (Type type in typeof(Tweaks).Assembly.GetTypes())
            {
                // Covers only the statics declared on each type itself, so instance members are
                // never bound.
                foreach (MemberInfo member in type.GetMembers(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    BindAttribute bind = member.GetCustomAttribute<BindAttribute>();
                    string value;
                    if (bind != null && overrides.TryGetValue(bind.Name ?? member.Name, out value))
                    {
                        try
                        {
                            // Convert.ChangeType uses the invariant culture, so "1.5" converts the
                            // same on any device locale. A property without a setter is left
                            // alone.
                            if (member is FieldInfo field)
                                field.SetValue(null, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                            else if (member is PropertyInfo prop && prop.CanWrite)
                                prop.SetValue(null, Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture));
                        }
                        catch (Exception e) when (e is FormatException || e is OverflowException)
                        {
                            // not a value of its type: the member keeps its default, as Get, GetBool and GetFloat give it
                        }
                    }
                }
            }
        }

        public static bool HasTweak(string name)
        {
            // True for a present key even when its value is empty.
            return Overrides.ContainsKey(name);
        }

        public static string Get(string name, string defaultValue)
        {
            string value;
            return Overrides.TryGetValue(name, out value) ? value : defaultValue;
        }

        public static bool GetBool(string name, bool defaultValue)
        {
            bool value;
            // An absent tweak reaches TryParse as null and fails, so the default comes back. Both
            // "True" and "true" parse.
            return bool.TryParse(Get(name, null), out value) ? value : defaultValue;
        }

        public static float GetFloat(string name, float defaultValue)
        {
            float value;
            return float.TryParse(Get(name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void RegisterTweakTrigger(string name, Action<string> trigger)
        {
        }

        public static void AddTweakDescription(string name, string type, string description)
        {
        }
    }
}
