/*
 * Page view model that exposes the start time of any scheduled start on the current device.
 * IsLoading is cleared the first time a connected device is seen. A missing or disconnected device
 * leaves both properties unchanged.
 */
using Prism.Events;
using System;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    internal class PowerOnTimerSettingsViewModel : PageDeviceAwareViewModel
    {
        public DateTime? ScheduledTime { get; private set; }

        public bool IsLoading { get; private set; } = true;

        public PowerOnTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
                return;

            var scheduledTime = Device.GetScheduledStartMode()?.Time;
            // Notifies only on a real change, including a change to or from null when a schedule
            // is added or removed.
            if (scheduledTime != ScheduledTime)
            {
                ScheduledTime = scheduledTime;
                RaisePropertyChanged(nameof(ScheduledTime));
            }

            if (IsLoading)
            {
                IsLoading = false;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
    }
}
