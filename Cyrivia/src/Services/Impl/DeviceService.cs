/*
 * Wraps Xamarin.Essentials vibration: a null duration uses the platform's default vibration and
 * any other value vibrates for that length. Any exception is written to the console and not passed
 * to the caller.
 */
using System;
using Xamarin.Essentials;

namespace Cyrivia.Services.Impl
{
    internal class DeviceService : IDeviceService
    {
        /// <summary>
        /// Vibrates phone for duration
        /// </summary>
        /// <param name="duration">Duration of vibration</param>
        public void Vibrate(TimeSpan? duration = null)
        {
            try
            {
                if (duration == null)
                {
                    Vibration.Vibrate();
                }
                else
                {
                    Vibration.Vibrate(duration.Value);
                }
            }
            catch (Exception e)
            {
                // The prefix holds only the minutes and seconds of local time, such as "[07:42]",
                // followed by the full exception text.
                Console.WriteLine($"[{DateTime.Now.ToString("mm:ss")}]{e.ToString()}");
            }
        }
    }
}
