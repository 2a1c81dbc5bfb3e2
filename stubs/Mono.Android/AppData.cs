// Stand-in for Mono.Android (the app's private data folder): $CYRIVIA_DATA, else ~/.local/share/Cyrivia; the stand-ins keep their JSON files there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Android.App {
    internal static class AppData {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static string Folder => Environment.GetEnvironmentVariable("CYRIVIA_DATA") is { Length: > 0 } dir ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Cyrivia");

        internal static Dictionary<string, T> Read<T>(string file) {
            var path = Path.Combine(Folder, file);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, T>>(File.ReadAllText(path)) : new Dictionary<string, T>();
        }

        // Written whole to a temporary file first, so a reader never sees half of it.
        internal static void Write<T>(string file, Dictionary<string, T> content) {
            var path = Path.Combine(Folder, file);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(content, Options));
            File.Move(path + ".tmp", path, true);
        }
    }
}
