// Stand-in for Mono.Android (the Williwaw fan's own flash): keeps each simulated fan's name, firmware and chosen sensors A/B between starts
// in $CYRIVIA_DATA/simulated-fans.json, keyed by address; nothing else a real fan keeps (power, timers, modes) is kept.
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Bluetooth
{
    internal static class FanMemory
    {
        sealed class Kept { public string Name { get; set; } public string Firmware { get; set; } public string SensorA { get; set; } public string SensorB { get; set; } }

        static readonly object Gate = new object();

        const string FileName = "simulated-fans.json";

        // Fills in what the fan at this address kept; leaves the defaults when it kept nothing.
        internal static void Recall(string address, ref string name, ref string firmware, byte[][] picked)
        {
            lock (Gate)
            {
                if (!AppData.Read<Kept>(FileName).TryGetValue(address, out var k)) return;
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
                var all = AppData.Read<Kept>(FileName);
                all[address] = new Kept { Name = name, Firmware = firmware, SensorA = Convert.ToHexString(picked[0]), SensorB = Convert.ToHexString(picked[1]) };
                AppData.Write(FileName, all);
            }
        }
    }
}
