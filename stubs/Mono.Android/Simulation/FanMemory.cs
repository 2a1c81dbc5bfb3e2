// Stand-in for Mono.Android (the Williwaw fan's own flash): keeps each simulated fan's name, firmware and chosen sensors A/B between starts
// in $CYRIVIA_DATA/simulated-fans.json, keyed by address; nothing else a real fan keeps (power, timers, modes) is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Android.Bluetooth
{
    internal static class FanMemory
    {
        sealed class Kept { public string Name { get; set; } public string Firmware { get; set; } public string SensorA { get; set; } public string SensorB { get; set; } }

        static readonly object Gate = new object();

        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("CYRIVIA_DATA") is { Length: > 0 } dir ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Cyrivia"), "simulated-fans.json");

        static Dictionary<string, Kept> Load(string path) =>
            File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, Kept>>(File.ReadAllText(path)) : new Dictionary<string, Kept>();

        // Fills in what the fan at this address kept; leaves the defaults when it kept nothing.
        internal static void Recall(string address, ref string name, ref string firmware, byte[][] picked)
        {
            lock (Gate)
            {
                if (!Load(FilePath).TryGetValue(address, out var k)) return;
                name = k.Name ?? name;
                firmware = k.Firmware ?? firmware;
                if (k.SensorA != null) Convert.FromHexString(k.SensorA).CopyTo(picked[0], 0);
                if (k.SensorB != null) Convert.FromHexString(k.SensorB).CopyTo(picked[1], 0);
            }
        }

        internal static void Keep(string address, string name, string firmware, byte[][] picked)
        {
            lock (Gate)
            {
                var path = FilePath;
                var all = Load(path);
                all[address] = new Kept { Name = name, Firmware = firmware, SensorA = Convert.ToHexString(picked[0]), SensorB = Convert.ToHexString(picked[1]) };
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(path + ".tmp", path, true);
            }
        }
    }
}
