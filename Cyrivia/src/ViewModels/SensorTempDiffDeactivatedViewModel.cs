/*
 * Backs the panel for an inactive temperature-differential mode. It shows the absolute gap between
 * the two sensor readings and offers a command that turns the mode on with the device's current
 * target delta. IsActive is fixed at false.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Cyrivia.Models;
using Cyrivia.Services;
using ICommand = System.Windows.Input.ICommand;

namespace Cyrivia.ViewModels
{
    internal class SensorTempDiffDeactivatedViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempDiffDeactivatedViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            ActivateCommand = new DelegateCommand(Activate);
        }

        #endregion

        #region Свойства

        public double TempDiff
        {
            get => _tempDiff;
            private set => SetProperty(ref _tempDiff, value);
        }

        public bool IsActive => false;

        public ICommand ActivateCommand { get; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            if (Device.TempSensorA == null || Device.TempSensorB == null)
            {
                return;
            }

            // The value only updates while the mode is not active, so the shown gap freezes once
            // the mode turns on; for example, readings 19 and 23 give 4.
            if (Device.HasActiveMode(DeviceMode.TemperatureDifferential)) return;
            TempDiff = Math.Abs(Device.TempSensorA.CurrentTemperature - Device.TempSensorB.CurrentTemperature);
        }


        #endregion

        #region Методы

        private async void Activate()
        {
            // The mode is built from TargetDelta rather than from the shown gap and is converted
            // to the service's automatic-mode form. Device must be set when the command runs.
            var mode = new TemperatureDifferentialMode(Device.TargetDelta);
            await _fanService.SetOrUpdateAutomaticMode(Device.DeviceId, mode.ToAutomaticMode());
        }

        #endregion

        private double _tempDiff;
    }
}
