/*
 * Page view model that exposes the delay of any scheduled stop on the current device. IsLoading
 * stays true until a connected device has been seen. Every change on a connected device re-reads
 * the delay, null when no stop is scheduled, and raises notifications for both properties.
 */
using Prism.Events;
using System;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    internal class PowerOffTimerSettingsViewModel : PageDeviceAwareViewModel
    {
        public TimeSpan? ScheduledTime { get; private set; }

        public bool IsLoading { get; private set; } = true;

        public PowerOffTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
                return;

            ScheduledTime = Device.GetScheduledStopMode()?.StopIn;
            RaisePropertyChanged(nameof(ScheduledTime));

            IsLoading = false;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
}
