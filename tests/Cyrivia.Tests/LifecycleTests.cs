using Xunit;

namespace Cyrivia.Tests
{
    public class LifecycleTests
    {
        // Job 9: Bluetooth off/on and sleep/resume disconnect and reconnect the fan; while it is disconnected Home
        // refuses its settings with the info alert. After reconnecting, Home shows what the fan holds (on, its name).
        [Fact]
        public void BluetoothAndSleepDisconnectAndReconnectTheFan()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("tap _fanBtn");
            app.WaitFor("cyrivia_on [_fanLogo]");

            app.Do("bt off");
            app.WaitFor("cyrivia_off [_fanLogo]");
            Assert.Contains("The fan is not connected.", app.Do("tap clock"));
            app.Do("answer OK", "bt on");
            app.WaitFor("cyrivia_on [_fanLogo]");

            // Bluetooth is back on here, so this disconnect comes from sleep alone.
            app.Do("sleep");
            app.WaitFor("cyrivia_off [_fanLogo]");
            app.Do("resume");
            Assert.Contains("Label \"Lounge\"", app.WaitFor("cyrivia_on [_fanLogo]"));
        }
    }
}
