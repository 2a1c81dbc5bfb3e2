/*
 * Starts the app with a saved fan whose firmware reads v0.15 and checks that an update to v0.16 is
 * offered on start. Accepting it runs the update to 100%, after which the fan reconnects and
 * preferences.json records v0.16. Cancelling leaves v0.15 recorded and the fan still usable. Both
 * tests end by switching the fan on from Home.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Cyrivia.Tests
{
    public class FirmwareUpdateTests
    {
        // The firmware revision the app last read from the fan (it keeps it in preferences.json).
        static string Firmware(AppSession app) =>
            Regex.Match(File.ReadAllText(Path.Combine(app.DataFolder, "preferences.json")), @"FirmwareRevision\\"":\\""([^\\]*)").Groups[1].Value;

        [Fact]
        public void FanOnOlderFirmwareIsUpdated()
        {
            var app = new AppSession(firmware: "v0.15", preferences: StartTests.SavedFan);
            app.WaitFor("Williwaw can be updated to firmware v0.16");
            app.Do("answer Update");
            // The update is given 20 seconds instead of the default 10.
            app.WaitFor("-- progress: Updating firmware 100%", 20);
            app.Do("tap Williwaw");
            app.WaitFor(StartTests.Connected, 20);
            Assert.Equal("v0.16", Firmware(app));
            app.Do("tap _fanBtn");
            app.WaitFor("cyrivia_on [_fanLogo]");
        }

        [Fact]
        public void CancelledUpdateLeavesTheFanAsItWas()
        {
            var app = new AppSession(firmware: "v0.15", preferences: StartTests.SavedFan);
            app.WaitFor("Williwaw can be updated to firmware v0.16");
            app.Do("answer Cancel", "tap _fanBtn");
            app.WaitFor("cyrivia_on [_fanLogo]");
            Assert.DoesNotContain("Updating firmware", app.Screen);
            Assert.Equal("v0.15", Firmware(app));
        }
    }
}
