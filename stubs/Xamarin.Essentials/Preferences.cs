// Stand-in for Xamarin.Essentials: Preferences keeps strings only, in one JSON file ($CYRIVIA_DATA/preferences.json); no named stores.
using System;
using System.Collections.Generic;
using Android.App;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();
        const string FileName = "preferences.json";

        public static string Get(string key, string defaultValue) { lock (gate) return AppData.Read<string>(FileName).TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool ContainsKey(string key) { lock (gate) return AppData.Read<string>(FileName).ContainsKey(key); }
        public static void Set(string key, string value) => Change(p => { if (value == null) p.Remove(key); else p[key] = value; });
        public static void Remove(string key) => Change(p => p.Remove(key));
        public static void Clear() => Change(p => p.Clear());

        static void Change(Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var prefs = AppData.Read<string>(FileName);
                change(prefs);
                AppData.Write(FileName, prefs);
            }
        }
    }
}
