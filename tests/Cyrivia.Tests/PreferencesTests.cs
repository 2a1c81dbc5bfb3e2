/*
 * Drives the Preferences page of a freshly paired fan through a shared helper. One test picks
 * sensors A and B, calibrates and forgets them, sets the convection delta in °F and reads it back
 * in °C, then renames the fan. The others check that forgetting the only fan returns to pairing,
 * and that the sensor and calibration order rules raise their alerts.
 */
using Xunit;

namespace Cyrivia.Tests
{
    public class PreferencesTests
    {
        /// <summary>
        /// Each test gets its own session and data folder, paired as Lounge and already on
        /// Preferences.
        /// </summary>
        static AppSession OnPreferences()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("tap settings");
            app.WaitFor("== PreferencesPage");
            return app;
        }

        [Fact]
        public void SensorsUnitDeltaAndRename()
        {
            var app = OnPreferences();
            app.Do("tap Connected sensors", "tap Sensor A");
            app.WaitFor("W Sensor A131");
            app.Do("tap W Sensor A131");
            app.WaitFor("== ConnectedSensorsPage");
            app.Do("tap Sensor B");
            app.WaitFor("W Sensor A132");
            Assert.DoesNotContain("W Sensor A131", app.Screen); // A's sensor is not offered again
            app.Do("tap W Sensor A132");
            app.WaitFor("== ConnectedSensorsPage");
            Assert.Contains("\"W Sensor A131\"", app.Screen);
            Assert.Contains("\"W Sensor A132\"", app.Screen);
            app.Do("tap Calibrate sensors", "answer OK");
            app.WaitFor("The sensors are being calibrated.");
            app.Do("answer OK", "tap Forget sensors", "answer OK");
            app.WaitFor("Select a sensor");
            Assert.DoesNotContain("W Sensor A131", app.Screen);

            // New fans start in °F: the delta picked in °F is kept in °C and shown in either unit.
            app.Do("back", "tap Convection delta");
            // The choices are whole °C steps shown in °F: 1 °C is 1.8 °F, up to 5 °C, which is 9
            // °F.
            Assert.Contains("[1.8] [3.6] [5.4] [7.2] [9]", app.Screen);
            app.Do("answer 5.4");
            app.WaitFor("\"5.4°\"");
            app.Do("tap °C");
            // 5.4 °F divided by 1.8 gives the 3 °C shown after switching units.
            app.WaitFor("\"3°\"");

            app.Do("tap Rename fan");
            app.WaitFor("Button \"Cancel\"");
            app.Do("type CustomEntry Bedroom", "tap Finish");
            app.WaitFor("== PreferencesPage");
            app.Do("back", "tap dropdown_down");
            // Splitting on the name gives one more piece than there are matches, hence the minus
            // one.
            Assert.Equal(2, app.Screen.Split("\"Bedroom\"").Length - 1); // the fan and the list
        }

        [Fact]
        public void ForgettingTheLastFanGoesToPairing()
        {
            var app = OnPreferences();
            app.Do("tap Forget this fan");
            Assert.Contains("Forget this fan?", app.Screen);
            app.Do("answer OK");
            app.WaitFor("== PairingPage");
        }

        [Fact]
        public void SensorBBeforeAAndCalibrationWithOneSensorAreRefused()
        {
            var app = OnPreferences();
            app.Do("tap Connected sensors", "tap Sensor B");
            // Choosing B with no A yet set raises this alert instead of opening the sensor list.
            app.WaitFor("Choose sensor A before sensor B.");
            app.Do("answer OK", "tap Sensor A");
            app.WaitFor("W Sensor A131");
            app.Do("tap W Sensor A131");
            app.WaitFor("Calibrate sensors");
            app.Do("tap Calibrate sensors");
            // With only sensor A chosen, calibration is refused.
            app.WaitFor("Calibration needs two connected sensors.");
        }
    }
}
