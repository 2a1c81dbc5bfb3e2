/*
 * Raises Elapsed on each tick of an interval timer, using a System.Timers.Timer for the ticks and
 * a Stopwatch for the time. The value passed is the time since Start, or in countdown mode the
 * time left until StopsIn. Start and Stop each return early when already in that state. Nothing
 * stops the timer when StopsIn is reached, so countdown values go negative after that point.
 */
using System;
using System.Diagnostics;
using System.Timers;

namespace Cyrivia.Utility
{
    internal class Timer
    {
        private readonly TimeSpan _interval;
        private readonly bool _isCountdown;

        private Stopwatch _stopwatch;
        private System.Timers.Timer _timer;

        public event EventHandler<TimeSpan> Elapsed;

        public TimeSpan StopsIn { get; }

        public Timer(TimeSpan stopsIn, TimeSpan interval, bool isCountdown)
        {
            StopsIn = stopsIn;
            _interval = interval;
            _isCountdown = isCountdown;
        }

        public void Start()
        {
            if (_timer != null) return;

            _timer = new System.Timers.Timer();
            _timer.Interval = _interval.TotalMilliseconds;
            _timer.Elapsed += TimerElapsed;

            _stopwatch = new Stopwatch();
            _stopwatch.Start();

            _timer.Start();
        }

        public void Stop()
        {
            if (_timer == null) return;

            _stopwatch.Stop();
            _stopwatch = null;

            _timer.Elapsed -= TimerElapsed;
            _timer.Stop();
           
            _timer = null;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The field is copied to a local because ticks arrive on a thread-pool thread, and
            // Stop may null the field between the check and the read.
            var stopwatch = _stopwatch;
            if (stopwatch == null) return;
            // With StopsIn of 10 minutes and 3 minutes on the stopwatch, this reports 7 minutes in
            // countdown mode and 3 minutes otherwise.
            Elapsed?.Invoke(this, _isCountdown ? StopsIn - stopwatch.Elapsed : stopwatch.Elapsed);
        }
    }
}
