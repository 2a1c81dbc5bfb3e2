// Stand-in for Plugin.Permissions: a user who allows location when asked (granted for the rest of the process); every other permission is granted; no system prompt.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        volatile bool locationGranted;

        static bool IsLocation(Permission p) => p is Permission.Location or Permission.LocationAlways or Permission.LocationWhenInUse;

        PermissionStatus Status(Permission p) => !IsLocation(p) || locationGranted ? PermissionStatus.Granted : PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        /// <summary>
        /// This stub always gives false, while Plugin.Permissions asks Android whether a rationale
        /// should be shown for the permission.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            if (permissions.Any(IsLocation)) locationGranted = true;
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, Status));
        }

        /// <summary>
        /// Nothing is opened in this stub, though true is still returned; Plugin.Permissions opens
        /// the app's system settings page.
        /// </summary>
        public bool OpenAppSettings() => true;

        /// <summary>
        /// The body is empty in this stub, while Plugin.Permissions uses these results to complete
        /// its pending permission requests.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
