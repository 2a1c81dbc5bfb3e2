/*
 * Keeps a countdown of the time left until the device's scheduled stop and refreshes it for
 * binding once per second. The device-change and listening-start hooks rebuild the countdown from
 * the device's scheduled stop mode. The uninitialize and listening-stop hooks tear it down. Every
 * path calls StopTimer first, so there is at most one timer and one Elapsed subscription at any
 * time.
 */
using System;
using Prism.Events;
using Cyrivia.Models;
using Cyrivia.Services;
using Cyrivia.Utility;
using Cyrivia.ViewModels;

namespace Cyrivia.HomeActiveModes.ViewModels
{
    internal class PowerOffTimerViewModel : DeviceAwareViewModel
    {
        private Timer _timer;

        public PowerOffTimerViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        public TimeSpan RemainingTime { get; private set; }

        protected override void OnUninitialize()
        {
            StopTimer();
        }

        protected override void OnDeviceChanged()
        {
            // Благодаря StopTimer таймер не будет запущен, если Device == null или устройство не включено
            StopTimer();

            // After a change, a device that is connected but powered off keeps no countdown, and
            // RemainingTime keeps its last value. Starting to listen goes through UpdateTimer,
            // which only checks the connection.
            if (Device?.IsConnectedAndPoweredOn != true)
            {
                return;
            }

            UpdateTimer();
        }

        protected override void OnStartedListeningToDeviceChanges()
        {
            UpdateTimer();
        }

        protected override void OnStoppedListeningToDeviceChanges()
        {
            StopTimer();
        }

        private void UpdateTimer()
        {
            StopTimer();

            if (Device?.IsConnected != true)
            {
                return;
            }

            StartOrUpdateTimer(Device.GetScheduledStopMode());
        }

        private void StartOrUpdateTimer(ScheduledStopMode mode)
        {
            StopTimer();

            if (mode == null)
            {
                return;
            }

            var nextRemainingTime = mode.GetRemainingTime();
            // If the mode is inactive, or the time left is zero or negative, no timer starts, but
            // the value is still published after clamping.
            if (mode.IsActive && nextRemainingTime > TimeSpan.Zero)
            {
                _timer = new Timer(nextRemainingTime, TimeSpan.FromSeconds(1), true);
                _timer.Elapsed += TimerElapsed;
                _timer.Start();
            }

            UpdateRemainingTime(nextRemainingTime);
        }

        private void StopTimer()
        {
            if (_timer == null)
            {
                return;
            }

            // The handler is detached before the timer stops and the field is cleared, so later
            // calls return early.
            _timer.Elapsed -= TimerElapsed;
            _timer.Stop();
            _timer = null;
        }

        private void TimerElapsed(object sender, TimeSpan timeSpan)
        {
            UpdateRemainingTime(timeSpan);
        }

        private void UpdateRemainingTime(TimeSpan remainingTime)
        {
            RemainingTime = remainingTime;
            // A negative value is clamped; for example, -3 s becomes zero. Once the value reaches
            // zero, the timer stops, after the change has been announced.
            if (RemainingTime.Ticks < 0)
            {
                RemainingTime = TimeSpan.Zero;
            }

            RaisePropertyChanged(nameof(RemainingTime));

            if (RemainingTime == TimeSpan.Zero)
            {
                StopTimer();
            }
        }
    }
}
