// Stand-in for Unity's PlayerPrefs: key/value pairs written through to one text file (UnityEngine is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        // env HEXA_PREFS, else <LocalApplicationData>/hexa/playerprefs.txt
        public static string FilePath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("HEXA_PREFS");
                return string.IsNullOrEmpty(p)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hexa", "playerprefs.txt") : p;
            }
        }

        /// <summary>
        /// A key that holds a value of another type gives the default. Float entries are read from
        /// and written back to the file, but this stub offers no GetFloat, SetFloat, DeleteKey or
        /// DeleteAll, all of which Unity's PlayerPrefs has.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) is string s ? s : defaultValue;
        public static bool HasKey(string key) => Get(key) != null;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void Save() { Ensure(); }   // every Set is already written through

        static object Get(string key) { Ensure(); return values.TryGetValue(key, out var v) ? v : null; }
        static void Set(string key, object v) { Ensure(); values[key] = v; Write(); }
        static void Ensure() { if (!loaded) Load(); }

        internal static void Load()
        {
            loaded = true;
            values.Clear();
            var path = FilePath;
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string k = Unescape(p[1]), v = Unescape(p[2]);
                if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[k] = i;
                else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[k] = f;
                else if (p[0] == "s") values[k] = v;
            }
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            var path = FilePath;
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }
}
