/*
 * Backs the panel for an active temperature-differential mode. It shows the absolute gap between
 * the two sensor readings and offers a command that clears that mode on the device through the fan
 * service. IsActive is fixed at true.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Cyrivia.Models;
using Cyrivia.Services;
using ICommand = System.Windows.Input.ICommand;

namespace Cyrivia.ViewModels
{
    internal class SensorTempDiffActivatedViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempDiffActivatedViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            DeactivateCommand = new DelegateCommand(Deactivate);
        }

        #endregion

        #region Свойства

        public double TempDiff
        {
            get => _tempDiff;
            private set => SetProperty(ref _tempDiff, value);
        }

        public bool IsActive => true;

        public ICommand DeactivateCommand { get; }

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

            // The value only updates while the mode is active; otherwise the last value stays.
            // Math.Abs makes the order of readings irrelevant; for example, 24 and 21.5 give 2.5.
            if (!Device.HasActiveMode(DeviceMode.TemperatureDifferential)) return;
            TempDiff = Math.Abs(Device.TempSensorA.CurrentTemperature - Device.TempSensorB.CurrentTemperature);
        }


        #endregion

        #region Методы

        /// <summary>
        /// The command does not wait for the service call, and Device must be set when the command
        /// runs.
        /// </summary>
        private async void Deactivate()
        {
            await _fanService.ClearAutomaticMode(Device.DeviceId, DeviceMode.TemperatureDifferential);
        }

        #endregion

        private double _tempDiff;
    }
}
