/*
 * View model for scheduling the fan to start at a chosen time of day and speed. The constructor
 * seeds the time with the current hour and minute and the speed with the medium default. The
 * schedule command shows an alert while a scheduled stop is active on the device; otherwise it
 * sends a scheduled-start mode to the fan service.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.Services;
using Xamarin.Forms;

namespace Cyrivia.ViewModels
{
    internal class PowerOnDeactivatedTimerSettingsViewModel : DeviceAwareViewModel
    {
        private double _speedToSchedule;
        private bool _isChecked;
        private IPageDialogService _pageDialogService;

        public System.Windows.Input.ICommand ScheduleCommand { get; }

        public DateTime TimeToSchedule
        {
            get => _timeToSchedule;
            set => SetProperty(ref _timeToSchedule, value);
        }

        public double SpeedToSchedule
        {
            get => _speedToSchedule;
            set => SetProperty(ref _speedToSchedule, value);
        }
        public bool IsChecked 
        {
            get => _isChecked;
            set
            {
                // Setting it to true starts a background task that waits 300 ms and then sets it
                // back to false on the main thread, so a checked state lasts only briefly. Setting
                // it to false starts no reset.
                if (SetProperty(ref _isChecked, value)&&value)
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(300);
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { IsChecked = false; });
                    });
                }
            }
        }
        /// <summary>
        /// This fixed 8:00 value is overwritten by the constructor before the object is used.
        /// </summary>
        private DateTime _timeToSchedule = new DateTime(
           2020,
           1,
           1,
           8,
           0,
           0,
           DateTimeKind.Local);

        public PowerOnDeactivatedTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator, IPageDialogService pageDialogService)
            : base(fanService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            SpeedToSchedule = DefaultFanSpeedLevel.Medium;
            ScheduleCommand = new DelegateCommand(ExecuteScheduleTimerToTurnOn);
            var dateTime = DateTime.Now;
            // Seconds are zeroed: a constructor run at 14:37:52 gives 14:37:00 today.
            _timeToSchedule = new DateTime(
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                0,
                DateTimeKind.Local);
        }

        private async void ExecuteScheduleTimerToTurnOn()
        {
            // The double speed is cast straight to the speed enum, which truncates any fraction
            // toward zero.
            var mode = new ScheduledStartMode(_timeToSchedule, (FanDeviceSpeed)SpeedToSchedule);

            if (Device?.ActiveModes?.Where(m => m.Mode == DeviceMode.ScheduledStop)?.FirstOrDefault() != null) 
            {
                await _pageDialogService.DisplayAlertAsync(Resources.LblInfo, Resources.MessageErrorDelayedStopSet, Resources.OKBtn);
            }
            else
            {
                await _fanService.SetOrUpdateAutomaticMode(Device.DeviceId, mode.ToAutomaticMode());
            }
        }
    }
}
