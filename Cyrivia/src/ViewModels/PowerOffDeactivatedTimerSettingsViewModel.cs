/*
 * View model for scheduling the fan to turn off after a chosen delay, which defaults to 15
 * minutes. Its command builds a scheduled-stop mode from that delay and the current local time,
 * converts it to an automatic mode, and has the fan service set or update it on the current
 * device.
 */
using Prism.Commands;
using Prism.Events;
using System;
using Cyrivia.Models;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    internal class PowerOffDeactivatedTimerSettingsViewModel : DeviceAwareViewModel
    {
        public System.Windows.Input.ICommand ScheduleCommand { get; }

        public TimeSpan TimeToSchedule
        {
            get => _timeToSchedule;
            set => SetProperty(ref _timeToSchedule, value);
        }
        private TimeSpan _timeToSchedule = TimeSpan.FromMinutes(15);

        public PowerOffDeactivatedTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            ScheduleCommand = new DelegateCommand(ExecuteScheduleTimerToTurnOff);
        }

        private async void ExecuteScheduleTimerToTurnOff()
        {
            var mode = new ScheduledStopMode(_timeToSchedule, DateTime.Now, false);
            await _fanService.SetOrUpdateAutomaticMode(Device.DeviceId, mode.ToAutomaticMode());
        }
    }
}
