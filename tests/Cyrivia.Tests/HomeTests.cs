using Xunit;

namespace Cyrivia.Tests
{
    public class HomeTests
    {
        // Job 3: two paired fans; the chosen one is driven from Home and the screen follows what the fan notifies back.
        [Fact]
        public void HomeControlsTheFanChosenInTheList()
        {
            var app = new AppSession(fans: 2);
            app.Pair("Lounge");
            // Adding Kitchen makes it the chosen fan, so every later control drives Kitchen, not
            // Lounge.
            app.Do("tap Lounge", "wait 0.3", "tap add");
            app.WaitFor("Finish");
            app.Do("type CustomEntry Kitchen", "tap Finish");
            app.WaitFor("Label \"Kitchen\"");

            app.Do("tap _fanBtn");
            app.WaitFor("cyrivia_on [_fanLogo]");
            // The speed goes to the fan after 1 s; the fan's next status notification carries it back.
            app.Do("set _speedSliderView Value 9", "wait 1.5", "tap _btnOscillation");
            Assert.Contains("Label \"9\" [_speedLabel]", app.WaitFor("oscillate_on checked"));
            // A hold on the oscillation button turns oscillation off, where a tap turned it on.
            app.Do("hold _btnOscillation");
            app.WaitFor("oscillate_off unchecked");
            app.Do("tap oSpeed3Off");
            app.WaitFor("oSpeed3On checked");
            app.Do("tap clock", "swipe _carouselView left", "tap Set power-off", "back");
            Assert.Contains("ImageButton clock_on", app.WaitFor("timerPowerOff"));

            app.Do("tap Kitchen", "wait 0.3", "tap Lounge");
            var lounge = app.WaitFor("Label \"Lounge\"");
            // Lounge was never switched on or given a timer, so its Home must not show Kitchen's
            // state.
            Assert.Contains("cyrivia_off [_fanLogo]", lounge);
            Assert.Contains("ImageButton clock [", lounge);
            Assert.DoesNotContain("timerPowerOff", lounge);

            app.Do("tap Lounge", "wait 0.3", "tap Kitchen");
            // Back on Kitchen, its speed setting and timer come back as the fan holds them.
            Assert.Contains("oSpeed3On checked", app.WaitFor("timerPowerOff"));
            app.Do("tap _fanBtn");
            // The speed label is hidden while the fan is off.
            Assert.DoesNotContain("_speedLabel", app.WaitFor("cyrivia_off [_fanLogo]"));
        }
    }
}
