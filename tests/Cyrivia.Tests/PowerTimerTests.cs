using Cyrivia.Properties;
using Xunit;

namespace Cyrivia.Tests
{
    public class PowerTimerTests
    {
        [Fact]
        public void PowerOnAndPowerOffTimersAreSetShownOnHomeAndCancelled()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            // speedHigh is the start speed that shows as 15 once the fan is switched on.
            app.Do("tap _imgBtnShowTimerSettings", "set TimePicker DateTime 07:45", "tap speedHigh", "tap Set power-on");
            app.WaitFor("Cancel power-on");
            app.Do("back");
            // Home shows the start time in 12-hour form.
            app.WaitFor("07:45AM");
            // Switched on by hand, the fan runs at the speed it holds for the start, and still holds the start.
            app.Do("tap _fanBtn");
            app.WaitFor("Label \"15\" [_speedLabel]");
            Assert.Contains("07:45AM", app.Screen);

            app.Do("tap _imgBtnShowTimerSettings", "tap Cancel power-on");
            app.WaitFor("Set power-on");   // the cancel waits for the fan's answer; a write sent before it would share its slot
            app.Do("swipe _carouselView left", "set _sliderView Value 4", "tap Set power-off");
            app.WaitFor("Cancel power-off");
            var home = app.Do("back");
            Assert.DoesNotContain("timerPowerOn", home);
            Assert.Contains("timerPowerOff", home);
            // One hour already counting down shows 00:59, not 01:00.
            app.WaitFor("Label \"00:59,");   // 4th slider step: one hour, counting down

            app.Do("tap _imgBtnShowTimerSettings", "swipe _carouselView left", "tap Cancel power-off");
            app.WaitFor("Set power-off");
            Assert.DoesNotContain("timerPowerOff", app.Do("back"));
        }

        // The fan disconnects while its timers page is open: setting the power-off timer leaves it unset.
        [Fact]
        public void PowerOffIsNotSetForADisconnectedFan()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("tap _imgBtnShowTimerSettings", "swipe _carouselView left", "bt off", "wait 1");
            // The write to the disconnected fan must show no error, either at once or a second
            // later.
            Assert.DoesNotContain("[error]", app.Do("tap Set power-off"));
            Assert.DoesNotContain("[error]", app.Do("wait 1"));
            Assert.Contains("Set power-off", app.Screen);
        }

        [Fact]
        public void PowerOnIsRefusedWhilePowerOffRuns()
        {
            var app = new AppSession();
            app.Pair("Lounge");
            app.Do("tap _imgBtnShowTimerSettings", "swipe _carouselView left", "tap Set power-off");
            app.WaitFor("Cancel power-off");
            // The message is read from Resources, so the check follows whichever language the
            // resources give.
            Assert.Contains(Resources.MessageErrorDelayedStopSet, app.Do("swipe _carouselView right", "tap Set power-on"));
            // The refused power-on leaves no timerPowerOn on Home.
            Assert.DoesNotContain("timerPowerOn", app.Do("answer OK", "back"));
        }
    }
}
