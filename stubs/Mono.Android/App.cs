// Stand-in for Mono.Android (Android.App): no window, task stack, intents to other apps or saved state; lifecycle is driven by Instrumentation.
using System;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context {
        public void RunOnUiThread(Action action) {
            if (MainLoop.IsMainThread) action(); else MainLoop.Post(action);
        }

        /// <summary>
        /// In this stub this only writes a console line; Android would launch the matching activity
        /// and, for the Bluetooth enable request, show the system prompt.
        /// </summary>
        public void StartActivity(Intent intent) {
            if (intent.Action == BluetoothAdapter.ActionRequestEnable) Console.WriteLine("[android] asks to turn Bluetooth on");
            else Console.WriteLine("[android] starts activity " + intent.Action);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnRestart() { }
        protected virtual void OnDestroy() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        internal void Create(Bundle b) => OnCreate(b);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Restart() => OnRestart();
    }

    public class Instrumentation : Java.Lang.Object {
        /// <summary>
        /// Unlike Android's Instrumentation, this stub also clears registered receivers and resets
        /// the simulated Bluetooth state before OnCreate runs.
        /// </summary>
        public void CallActivityOnCreate(Activity activity, Bundle icicle) {
            MainLoop.EnsureCurrent();
            Context.Receivers.Clear();
            SimulatedAir.Reset();
            activity.Create(icicle);
        }
        public void CallActivityOnStart(Activity activity) => activity.Start();
        public void CallActivityOnResume(Activity activity) => activity.Resume();
        internal void CallActivityOnPause(Activity activity) => activity.Pause();
        internal void CallActivityOnStop(Activity activity) => activity.Stop();
        internal void CallActivityOnRestart(Activity activity) => activity.Restart();
    }
}
