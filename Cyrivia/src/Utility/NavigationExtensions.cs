/*
 * Fluent helpers that put device identifiers into Prism navigation parameters and navigate with
 * them. The With methods add keys to the given parameters object and return that same object, so
 * calls can be chained. The Navigate methods build fresh parameters and return the NavigateAsync
 * task without awaiting it.
 */
using System.Threading.Tasks;
using Cyrivia.Models;
using Prism.Navigation;

namespace Cyrivia.Utility
{
    public static class NavigationExtensions
    {
        public static NavigationParameters WithDeviceId(this NavigationParameters navParams, string deviceId)
        {
            return navParams.AddParam("deviceId", deviceId);
        }

        public static NavigationParameters WithDeviceIdAndName(this NavigationParameters navParams, string deviceId, string deviceName)
        {
            navParams.AddParam("deviceId", deviceId);
            navParams.AddParam("deviceName", deviceName);
            return navParams;
        }

        public static NavigationParameters AddParam(this NavigationParameters navParams, string key, object value)
        {
            navParams.Add(key, value);
            return navParams;
        }

        /// <summary>
        /// Sends both the device's id and its name, under deviceId and deviceName, so a null device
        /// throws when its properties are read.
        /// </summary>
        public static Task<INavigationResult> NavigateWithDeviceIdAsync(this INavigationService navigationService, string name, FanDevice device)
        {
            return navigationService.NavigateWithDeviceIdNameAsync(name, device.DeviceId, device.Name);
        }

        public static Task<INavigationResult> NavigateWithDeviceIdNameAsync(this INavigationService navigationService, string name, string deviceId, string deviceName)
        {
            var parameters = new NavigationParameters().WithDeviceIdAndName(deviceId, deviceName);

            return navigationService.NavigateAsync(name, parameters);
        }

        /// <summary>
        /// Sends only deviceId, so a target page that reads deviceName gets nothing from this
        /// overload.
        /// </summary>
        public static Task<INavigationResult> NavigateWithDeviceIdAsync(this INavigationService navigationService, string name, string deviceId)
        {
            var parameters = new NavigationParameters().WithDeviceId(deviceId);

            return navigationService.NavigateAsync(name, parameters);
        }
    }
}
