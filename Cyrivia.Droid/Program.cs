// Stand-in for Android's launcher and activity manager: starts MainActivity once and hands it touches typed as text; no task stack, intents or configuration changes.
using System;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace Cyrivia.Droid
{
    public static class Program
    {
        public static MainActivity Start()
        {
            var activity = new MainActivity();
            var instrumentation = new Instrumentation();
            // Create, start and resume run in Android's order. OnCreate gets no saved state, as on
            // a fresh launch.
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);
            return activity;
        }

        static void Main()
        {
            var screen = Console.Out;
            Start();
            screen.WriteLine(TextScreen.Render());
            string line;
            // Stops at end of input or at a line reading quit, with surrounding spaces ignored.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                screen.WriteLine(TextScreen.Execute(line));
        }
    }
}
