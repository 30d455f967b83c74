using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// A named setting. Variables flagged Save are written to the settings file, one "name=value"
    /// line each, under persistentDataPath; variables flagged Level live only while a level runs.
    /// </summary>
    public class ConfigVar
    {
        [System.Flags]
        public enum Flags
        {
            None = 0,
            Save = 1,
            Level = 2,
        }

        public static string SettingFileName = "settings.cfg";

        static Dictionary<string, ConfigVar> vars = new Dictionary<string, ConfigVar>();
        /// <summary>
        /// Values read from or written to the file, so a variable created later starts with its
        /// saved value and a save keeps the lines of variables that do not exist now.
        /// </summary>
        static Dictionary<string, string> fileValues = new Dictionary<string, string>();

        public readonly string name;
        public readonly string description;
        public readonly Flags flags;
        ValueChangeDelegate onChange;
        string value;

        public ConfigVar(string name, float defaultValue, string description, Flags flags = Flags.None, ValueChangeDelegate onChange = null)
            : this(name, defaultValue.ToString(CultureInfo.InvariantCulture), description, flags, onChange)
        {
        }

        public ConfigVar(string name, int defaultValue, string description, Flags flags = Flags.None, ValueChangeDelegate onChange = null)
            : this(name, defaultValue.ToString(CultureInfo.InvariantCulture), description, flags, onChange)
        {
        }

        ConfigVar(string name, string defaultValue, string description, Flags flags, ValueChangeDelegate onChange)
        {
            this.name = name;
            this.description = description;
            this.flags = flags;
            this.onChange = onChange;
            string saved;
            value = fileValues.TryGetValue(name, out saved) ? saved : defaultValue;
            // A variable created again under the same name replaces the older one.
            vars[name] = this;
        }

        public float FloatValue
        {
            get
            {
                float f;
                return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        public int IntValue
        {
            get
            {
                int i;
                return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : (int)FloatValue;
            }
        }

        void SetValue(string newValue)
        {
            if (newValue == value)
            {
                return;
            }
            value = newValue;
            if (onChange != null)
            {
                onChange(this);
            }
        }

        static string FullPath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        static Dictionary<string, string> ReadFile(string fileName)
        {
            var result = new Dictionary<string, string>();
            string path = FullPath(fileName);
            if (!File.Exists(path))
            {
                return result;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                result[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return result;
        }

        static void WriteFile(string fileName, Dictionary<string, string> values)
        {
            var lines = new List<string>();
            foreach (var kv in values)
            {
                lines.Add(kv.Key + "=" + kv.Value);
            }
            lines.Sort(System.StringComparer.Ordinal);
            File.WriteAllLines(FullPath(fileName), lines);
        }

        /// <summary>
        /// Reads the file and gives each variable it names the saved value.
        /// </summary>
        public static void Load(string fileName)
        {
            fileValues = ReadFile(fileName);
            foreach (var kv in fileValues)
            {
                ConfigVar var;
                if (vars.TryGetValue(kv.Key, out var))
                {
                    var.SetValue(kv.Value);
                }
            }
        }

        /// <summary>
        /// Writes the values of all variables flagged Save.
        /// </summary>
        public static void Save(string fileName)
        {
            foreach (var var in vars.Values)
            {
                if ((var.flags & Flags.Save) != 0)
                {
                    fileValues[var.name] = var.value;
                }
            }
            WriteFile(fileName, fileValues);
        }

        /// <summary>
        /// Adds the variables flagged Save that the file does not have yet; values already in the
        /// file stay as they are.
        /// </summary>
        public static void SaveNotExist(string fileName)
        {
            var values = ReadFile(fileName);
            foreach (var var in vars.Values)
            {
                if ((var.flags & Flags.Save) != 0 && !values.ContainsKey(var.name))
                {
                    values[var.name] = var.value;
                }
            }
            WriteFile(fileName, values);
        }

        /// <summary>
        /// Forgets every variable that has any of the given flags.
        /// </summary>
        public static void ClearConfigVar(Flags flags)
        {
            var names = new List<string>();
            foreach (var var in vars.Values)
            {
                if ((var.flags & flags) != 0)
                {
                    names.Add(var.name);
                }
            }
            foreach (var n in names)
            {
                vars.Remove(n);
            }
        }
    }
}
