/*
 * Builds navigation keys from page class names, so each key follows its page's class name. Every
 * key but Home is a plain relative page name.
 */
using Cyrivia.Views;

namespace Cyrivia.Utility
{
    public static class NavServiceKeys
    {
        public static readonly string Master = $"{typeof(MasterNavigationPage).Name}";

        public static readonly string Pairing = $"{typeof(PairingPage).Name}";
        public static readonly string PairingSaveDevice = $"{typeof(PairingSaveDevicePage).Name}";

        /// <summary>
        /// The leading slash makes this an absolute URI, which replaces the whole navigation stack
        /// with the master page holding the home page.
        /// </summary>
        public static readonly string Home = $"/{Master}/{typeof(HomePage).Name}";

        public static readonly string Preferences = $"{typeof(PreferencesPage).Name}";

        public static readonly string About = $"{typeof(AboutPage).Name}";

        public static readonly string PowerTimerSettings = $"{typeof(PowerTimerSettingsPage).Name}";

        public static readonly string AutomaticControlsSettings = $"{typeof(AutomaticControlsSettingsPage).Name}";
        public static readonly string ConnectedSensors = $"{typeof(ConnectedSensorsPage).Name}";
        public static readonly string SelectSensor = $"{typeof(SelectSensorPage).Name}";
    }
}
