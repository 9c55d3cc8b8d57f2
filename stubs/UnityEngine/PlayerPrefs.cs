// Stand-in for the Unity engine (UnityEngine.dll): PlayerPrefs, kept in the file Host.PrefsPath as key=value lines.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        // Values are kept escaped on one line each: "\\" for a backslash, "\n" for a new line.
        internal static void Load()
        {
            values = new Dictionary<string, string>();
            if (Host.PrefsPath == null || !File.Exists(Host.PrefsPath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(Host.PrefsPath))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    values[Unescape(line.Substring(0, split))] = Unescape(line.Substring(split + 1));
                }
            }
        }

        public static void Save()
        {
            if (Host.PrefsPath == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                text.Append(Escape(pair.Key).Replace("=", "\\e")).Append('=').Append(Escape(pair.Value)).Append('\n');
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(Host.PrefsPath));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Host.PrefsPath, text.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            // All values share one string store, so a key written by SetString with digits reads
            // back through GetInt. Unity keeps the types apart and gives the default instead.
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0); }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    result.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }
    }
}
