using System.Linq;
using Android.Bluetooth;
using Xunit;

namespace Cyrivia.Tests
{
    public class AutomaticControlsTests
    {
        // Home → Preferences → Connected sensors: the fan's first sensor as A, its second as B; back on Home.
        static AppSession WithSensorsAB()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("tap settings", "tap Connected sensors", "tap Sensor A");
            app.WaitFor("W Sensor A131");
            // Each pick goes back once the fan has answered the write.
            app.Do("tap W Sensor A131");
            app.WaitFor("== ConnectedSensorsPage");
            // The list for B is expected to offer the fan's second sensor, since A's is not
            // offered again.
            app.Do("tap Sensor B", "tap W Sensor A132");
            app.WaitFor("== ConnectedSensorsPage");
            app.Do("back", "back");
            app.WaitFor("== HomePage");
            return app;
        }

        // Bluetooth off and on: Home then shows the modes the fan reports when it is read again.
        static string Reconnected(AppSession app, string text)
        {
            app.Do("bt off");
            // Waiting for the text to go before Bluetooth comes back makes sure the text seen
            // afterwards comes from reading the fan again, not from the old screen.
            app.WaitGone(text);
            app.Do("bt on");
            return app.WaitFor(text);
        }

        [Fact]
        public void ThermostatAndTemperatureDifferentialOnAndOff()
        {
            var app = WithSensorsAB();
            app.Do("tap _imgBtnShowAutoCtrlSettings", "set TemperaturePicker Value 25", "tap Activate");
            app.WaitFor("Stop");
            app.Do("back");
            // 25 °C × 9/5 + 32 = 77 °F.
            Assert.Contains("Label \"77°\"", Reconnected(app, "sensorTemp")); // the fan holds 25 °C; the fan shows °F
            app.Do("tap _imgBtnShowAutoCtrlSettings", "tap Stop");
            app.WaitFor("Activate");
            Assert.DoesNotContain("sensorTemp", app.Do("back"));

            // The temperature differential is on the carousel's second page.
            app.Do("tap _imgBtnShowAutoCtrlSettings", "swipe _carouselView left", "tap Activate");
            app.WaitFor("Stop");
            app.Do("back");
            // A difference converts without the +32 offset: 1 °C × 9/5 = 1.8 °F.
            Assert.Contains("Label \"1.8°\"", Reconnected(app, "sensorTempDiff")); // the convection delta, 1 °C
            app.Do("tap _imgBtnShowAutoCtrlSettings", "swipe _carouselView left", "tap Stop");
            app.WaitFor("Activate");
            Assert.DoesNotContain("sensorTempDiff", app.Do("back"));
        }

        [Fact]
        public void WithoutSensorsThePageIsRefused()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("wait 1", "tap _imgBtnShowAutoCtrlSettings");
            app.WaitFor("Choose sensors A and B in Preferences first.");
            Assert.StartsWith("== HomePage", app.Do("answer OK"));
        }

        [Fact]
        public void LostSensorReturnsHome()
        {
            var app = WithSensorsAB();
            app.Do("tap _imgBtnShowAutoCtrlSettings");
            app.WaitFor("== AutomaticControlsSettingsPage");
            // Index 0 is the sensor picked as A. Losing it closes the open page without any tap.
            SimulatedAir.InRange().OfType<SimulatedFan>().Single().LoseSensor(0);
            app.WaitFor("== HomePage");
            app.Do("tap _imgBtnShowAutoCtrlSettings");
            // Once A is lost, the page stays refused, and the message names the missing sensor.
            app.WaitFor("Sensor A is out of range.");
        }
    }
}
