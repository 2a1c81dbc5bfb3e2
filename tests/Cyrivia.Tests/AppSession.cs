using System;
using System.IO;
using Cyrivia.Droid;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrivia.Tests
{
    // Starts the app in-process through the host, as `dotnet run --project Cyrivia.Droid` does, in a data folder of its own,
    // and touches it with the host's commands.
    public sealed class AppSession
    {
        /// <summary>
        /// Each session gets a fresh temporary folder, so a preferences.json written by one test is
        /// never read by another.
        /// </summary>
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("cyrivia-test-").FullName;
        public string Screen { get; private set; }

        public AppSession(int fans = 1, string firmware = null, string preferences = null)
        {
            // Environment variables are process-wide, which is why the assembly turns off test
            // parallelization. They must be set before Program.Start.
            Environment.SetEnvironmentVariable("CYRIVIA_DATA", DataFolder);
            Environment.SetEnvironmentVariable("CYRIVIA_FANS", fans.ToString());
            // A null firmware removes the variable, so a value from an earlier session does not
            // carry over.
            Environment.SetEnvironmentVariable("CYRIVIA_FAN_FIRMWARE", firmware);
            if (preferences != null)
                File.WriteAllText(Path.Combine(DataFolder, "preferences.json"), preferences);
            Program.Start();
            // Screen is filled before any WaitFor or WaitGone reads it.
            Screen = TextScreen.Execute("wait 0");
        }

        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = TextScreen.Execute(command);
            return Screen;
        }

        // Waits until the screen shows the text, up to the given seconds.
        public string WaitFor(string text, int seconds = 10)
        {
            Until(() => Screen.Contains(text), seconds);
            Assert.Contains(text, Screen);
            return Screen;
        }

        // Waits until the screen no longer shows the text, up to the given seconds.
        public string WaitGone(string text, int seconds = 10)
        {
            Until(() => !Screen.Contains(text), seconds);
            Assert.DoesNotContain(text, Screen);
            return Screen;
        }

        void Until(Func<bool> done, int seconds)
        {
            // This polls every half second, so 10 seconds gives at most 20 waits, and it stops
            // early once done holds. The caller's Assert then fails with the last screen.
            for (var i = 0; i < seconds * 2 && !done(); i++)
                Screen = TextScreen.Execute("wait 0.5");
        }

        // A new user pairs the fan in range under the given name and lands on Home.
        public string Pair(string name)
        {
            WaitFor("Finish");
            Do($"type CustomEntry {name}", "tap Finish");
            return WaitFor("== HomePage");
        }
    }
}
