/*
 * Shows the speed and time of a connected device's scheduled start, read from
 * GetScheduledStartMode on each device change.
 */
using System;
using Prism.Events;
using Cyrivia.Services;
using Cyrivia.ViewModels;

namespace Cyrivia.HomeActiveModes.ViewModels
{
    internal class PowerOnTimerViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public PowerOnTimerViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        #endregion

        #region Свойства

        public DateTime ScheduledTime { get; private set; }

        public double ScheduledSpeed { get; private set; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // If there is no device, no connection or no scheduled start mode, both properties
            // keep their previous values and nothing is raised.
            var mode = Device.GetScheduledStartMode();
            if (mode == null)
            {
                return;
            }

            // Speed is read through .Value, and each property announces its own change.
            ScheduledSpeed = mode.Speed.Value;
            RaisePropertyChanged(nameof(ScheduledSpeed));
            ScheduledTime = mode.Time;
            RaisePropertyChanged(nameof(ScheduledTime));
        }

        #endregion
    }
}
