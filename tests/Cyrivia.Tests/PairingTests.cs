using Xunit;

namespace Cyrivia.Tests
{
    public class PairingTests
    {
        // Job 2: the fan found → save page with its name; a one-letter or cleared name is refused; a proper name pairs → Home;
        // a second pairing from Home's device list ("add") can be cancelled.
        [Fact]
        public void NewUserPairsAndNamesTheFanThenCancelsAnAdd()
        {
            var app = new AppSession();
            Assert.Contains("CustomEntry \"Williwaw\"", app.WaitFor("Finish"));
            // The one-letter name is refused. The wait gives time for a navigation that must not
            // happen.
            Assert.StartsWith("== PairingSaveDevicePage", app.Do("type CustomEntry L", "tap Finish", "wait 1.5"));
            // The clear button shows once there is text; it empties the entry, and the return key refuses the empty name.
            Assert.Contains("CustomEntry \"Lounge\" ic_close", app.Do("type CustomEntry Lounge"));
            // "(Fan name)" is the placeholder, shown only once the entry is empty.
            Assert.Contains("CustomEntry (Fan name)", app.Do("tap ic_close", "enter", "wait 1.5"));
            Assert.StartsWith("== PairingSaveDevicePage", app.Screen);
            app.Do("type CustomEntry Lounge", "enter");
            Assert.Contains("Label \"Lounge\"", app.WaitFor("== HomePage"));

            app.Do("tap Lounge", "wait 0.3", "tap add");
            app.WaitFor("== PairingPage");
            app.Do("tap Cancel");
            app.WaitFor("== HomePage");
        }

        // Bluetooth goes off between finding the fan and saving it: pairing fails with the error alert.
        [Fact]
        public void PairingFailsWhenBluetoothGoesOffBeforeSaving()
        {
            var app = new AppSession();
            app.WaitFor("Finish");
            // Bluetooth goes off after the fan was found but before Finish. Failing takes longer
            // than the default 10 seconds.
            app.Do("bt off", "tap Finish");
            Assert.Contains("Could not pair with the fan.", app.WaitFor("-- alert: Error", 15));
            // Answering the alert goes back to the pairing page, not the save page.
            Assert.StartsWith("== PairingPage", app.Do("answer OK"));
        }
    }
}
