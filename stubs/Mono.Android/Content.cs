// Stand-in for Mono.Android (Android.Content, Android.Content.PM): broadcasts are delivered in-process only; no content resolver, resources or package manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.OS;
using Android.Views;

namespace Android.Content {
    public abstract class Context : Java.Lang.Object {
        public const string BluetoothService = "bluetooth";
        public const string LayoutInflaterService = "layout_inflater";

        internal static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> Receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public virtual Java.Lang.Object GetSystemService(string name) => name switch {
            BluetoothService => new BluetoothManager(),
            LayoutInflaterService => new LayoutInflater(this),
            _ => null
        };

        /// <summary>
        /// Always null here; Android returns the current sticky broadcast matching the filter, if
        /// there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) {
            lock (Receivers) Receivers.Add((this, receiver, filter));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) {
            // Unregistering a receiver that was never registered is silently ignored here; Android
            // throws IllegalArgumentException.
            lock (Receivers) Receivers.RemoveAll(r => r.receiver == receiver);
        }

        internal static void Broadcast(Intent intent) {
            List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> matching;
            lock (Receivers) matching = Receivers.Where(r => r.filter.Actions.Contains(intent.Action)).ToList();
            foreach (var r in matching) MainLoop.Post(() => r.receiver.OnReceive(r.context, intent));
        }
    }

    public class Intent : Java.Lang.Object {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
        internal Intent PutExtra(string name, object value) { extras[name] = value; return this; }
        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
    }

    public class IntentFilter : Java.Lang.Object {
        internal readonly List<string> Actions = new List<string>();
        public IntentFilter(string action) { Actions.Add(action); }
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM {
    /// <summary>
    /// Empty here; Android's Permission defines Granted and Denied.
    /// </summary>
    public enum Permission { }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum LaunchMode { SingleTop = 1 }

    public enum ScreenOrientation { Portrait = 1 }
}
