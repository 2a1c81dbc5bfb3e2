// Stand-in for Xamarin.Essentials: MainThread, AppInfo, DeviceInfo, Vibration and Platform of one Android 10 phone; vibrating prints a line, no other APIs.
using System;
using System.Globalization;
using System.Reflection;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => MainLoop.IsMainThread;
    }

    public static class AppInfo
    {
        /// <summary>
        /// Essentials reads the package's version name and code, but this stub uses the app
        /// assembly's version, so 2.3.4 gives "2.3" and build "4".
        /// </summary>
        static Version Version => (Platform.AppAssembly ?? Assembly.GetEntryAssembly())?.GetName().Version ?? new Version(1, 0, 0);
        public static string VersionString => Version.ToString(2);
        public static string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.name == b.name;
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => a.name != b.name;
        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => new Version(10, 0); // Build.VERSION.SdkInt Q
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
        public static void Vibrate(TimeSpan duration) =>
            Console.Out.WriteLine(string.Create(CultureInfo.InvariantCulture, $"[vibrate] {duration.TotalSeconds:0.###} s"));
    }

    public static class Platform
    {
        internal static Assembly AppAssembly;
        public static void Init(Activity activity, Bundle bundle) => AppAssembly = activity.GetType().Assembly;
        /// <summary>
        /// Empty here, while Essentials forwards the result to pending permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
