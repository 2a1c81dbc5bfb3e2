/*
 * Checks where the app opens: with no saved data it starts on pairing, and with a saved fan it
 * opens Home, shows the fan connected and applies a saved language. It also checks the About
 * page's version label and its two link entries. Fan holds one preferences.json entry whose value
 * is the fan list serialized as a string; SavedFan wraps it alone in braces, and the language test
 * adds an AppSettings entry beside it.
 */
using System.Globalization;
using Xunit;

namespace Cyrivia.Tests
{
    public class StartTests
    {
        // The fan in range, as the app saves it in preferences.json after pairing it under its own name.
        const string Fan = @"""fanDevicesKey"": ""[{\""_uiThread\"":null,\""DeviceId\"":\""C4:64:E3:00:00:01\"",\""Name\"":\""Williwaw\"",\""IsConnected\"":true,\""IsConnectedAndPoweredOn\"":false,\""Power\"":0,\""Oscillation\"":0,\""OscillationStartAngle\"":0,\""OscillationStopAngle\"":30,\""OscillationSpeed\"":2,\""Speed\"":{\""Value\"":5.0},\""TempMode\"":1,\""TargetDelta\"":1,\""LastUpdated\"":\""2026-12-10T14:55:27.8630491+00:00\"",\""FirmwareRevision\"":\""v0.16\""}]""";
        internal const string SavedFan = "{" + Fan + "}";
        // Home's fan list (opened by tapping the fan's name) shows a connected fan with this image.
        internal const string Connected = "Image cyrivia_on\n";

        [Fact]
        public void NewUserStartsOnPairing()
        {
            var app = new AppSession();
            Assert.StartsWith("== PairingPage", app.Screen);
        }

        [Fact]
        public void SavedFanStartsOnHomeConnectedInSavedLanguage()
        {
            // The saved language changes the process-wide default cultures, and every test runs in
            // the same process, so both are put back in finally.
            var (culture, uiCulture) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
            try
            {
                var app = new AppSession(preferences: "{" + Fan + @", ""AppSettings"": ""{\""Version\"":1,\""Language\"":\""fr\""}""}");
                // Tapping the fan's name opens Home's fan list, where Connected is then looked
                // for.
                Assert.StartsWith("== HomePage", app.Do("tap Williwaw"));
                Assert.Contains("Label \"Williwaw\"", app.WaitFor(Connected));
                Assert.Equal("fr", CultureInfo.DefaultThreadCurrentUICulture.Name);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void AboutShowsVersionAndOpensItsLinks()
        {
            var app = new AppSession(preferences: SavedFan);
            var about = app.Do("tap info");
            Assert.StartsWith("== AboutPage", about);
            // Only the version label's shape is checked: two dot-separated numbers, then b. and a
            // build number.
            Assert.Matches(@"Label ""Version \d+\.\d+ b\.\d+""", about);
            // Tapping a link adds an [open] line with the address opened, which ends the screen
            // text.
            Assert.EndsWith("[open] https://www.fanmaker.example/", app.Do("tap www.gustvane.example"));
            Assert.EndsWith("[open] https://www.fanmaker.example/assistance/", app.Do("tap www.gustvane.example/assistance/"));
            Assert.StartsWith("== HomePage", app.Do("back"));
        }
    }
}
