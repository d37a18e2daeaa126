// Stand-in for ScriptHookVDotNet's ScriptSettings, the one part of the host that does real work here: it
// reads and writes an INI file. A missing file loads empty, and Save creates it. A value that cannot be
// read as the type asked for raises.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GTA.Math;

namespace GTA
{
    public sealed class ScriptSettings
    {
        readonly string fileName;
        readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        ScriptSettings(string fileName)
        {
            this.fileName = fileName;
        }

        public static ScriptSettings Load(string filename)
        {
            ScriptSettings settings = new ScriptSettings(filename);
            if (File.Exists(filename))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(filename))
                {
                    string line = raw.Trim();
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (equals > 0)
                    {
                        settings.Section(section)[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
            return settings;
        }
        Dictionary<string, string> Section(string name)
        {
            Dictionary<string, string> values;
            if (!sections.TryGetValue(name, out values))
            {
                values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections.Add(name, values);
            }
            return values;
        }
        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            Dictionary<string, string> values;
            string value;
            if (!sections.TryGetValue(section, out values) || !values.TryGetValue(name, out value))
            {
                return defaultvalue;
            }
            if (typeof(T) == typeof(Vector3))
            {
                string[] parts = value.Split(',');
                return (T)(object)new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
            }
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value, true);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        public void SetValue<T>(string section, string name, T value)
        {
            object stored = value;
            if (stored is Vector3)
            {
                Vector3 v = (Vector3)stored;
                stored = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", v.X, v.Y, v.Z);
            }
            Section(section)[name] = Convert.ToString(stored, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// This always returns true and lets a write failure throw, while ScriptHookVDotNet's Save
        /// returns false on failure.
        /// </summary>
        public bool Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
            {
                text.AppendLine("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> pair in section.Value)
                {
                    text.AppendLine(pair.Key + "=" + pair.Value);
                }
                text.AppendLine();
            }
            File.WriteAllText(fileName, text.ToString());
            return true;
        }
    }
}
