// Stand-in for Xamarin.Essentials: Preferences keeps strings only, in one JSON file ($CYRIVIA_DATA/preferences.json); no named stores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("CYRIVIA_DATA") is { Length: > 0 } dir ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Cyrivia"), "preferences.json");

        public static string Get(string key, string defaultValue) { lock (gate) return Load(FilePath).TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool ContainsKey(string key) { lock (gate) return Load(FilePath).ContainsKey(key); }
        public static void Set(string key, string value) => Change(p => { if (value == null) p.Remove(key); else p[key] = value; });
        public static void Remove(string key) => Change(p => p.Remove(key));
        public static void Clear() => Change(p => p.Clear());

        static Dictionary<string, string> Load(string path) =>
            File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        static void Change(Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var path = FilePath;
                var prefs = Load(path);
                change(prefs);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(prefs, options));
                File.Move(path + ".tmp", path, true);
            }
        }
    }
}
