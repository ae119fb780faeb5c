// Replacement for the SecureMe prefs package, not the package itself: values are kept in memory, read at
// first use from a plain key/value file and written back on Save. The file is SecurePrefs.txt in the
// working directory unless SECUREPREFS_FILE names another.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SecureMe
{
    public static class SecurePrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Environment.GetEnvironmentVariable("SECUREPREFS_FILE") ?? "SecurePrefs.txt"; } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                            values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return values;
            }
        }

        static string Get(string key) { return Values.TryGetValue(key, out var value) ? value : null; }

        /// <summary>A missing key reads 0, 0 or "".</summary>
        public static int GetInt(string key) { int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v); return v; }
        public static float GetFloat(string key) { float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v); return v; }
        public static string GetString(string key) { return Get(key) ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value)); }
    }

    public struct SecureInt
    {
        int value;
        public static implicit operator int(SecureInt s) { return s.value; }
        public static implicit operator SecureInt(int v) { return new SecureInt { value = v }; }
        public override string ToString() { return value.ToString(); }
    }

    public struct SecureFloat
    {
        float value;
        public static implicit operator float(SecureFloat s) { return s.value; }
        public static implicit operator SecureFloat(float v) { return new SecureFloat { value = v }; }
        public override string ToString() { return value.ToString(); }
    }

    public struct SecureString
    {
        string value;
        public static implicit operator string(SecureString s) { return s.value; }
        public static implicit operator SecureString(string v) { return new SecureString { value = v }; }
        public override string ToString() { return value; }
    }
}
