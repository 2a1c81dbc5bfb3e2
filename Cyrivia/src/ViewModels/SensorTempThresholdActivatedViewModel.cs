/*
 * Backs the panel for an active thermostat mode. It shows the threshold as an integer and whether
 * the device reports the thermostat mode as active, and offers a command that clears the
 * thermostat mode through the fan service.
 */
using Prism.Commands;
using Prism.Events;
using Cyrivia.Models;
using Cyrivia.Services;
using ICommand = System.Windows.Input.ICommand;

namespace Cyrivia.ViewModels
{
    internal class SensorTempThresholdActivatedViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempThresholdActivatedViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            DeactivateCommand = new DelegateCommand(Deactivate);
        }

        #endregion

        #region Свойства

        public int TempThreshold { get; private set; }
        /// <summary>
        /// Computed on each read and false when there is no device; it is announced together with
        /// the threshold.
        /// </summary>
        public bool IsThermostatAutoModeActivated => Device?.HasActiveMode(DeviceMode.Thermostat) ?? false;
        public ICommand DeactivateCommand { get; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // If there is no connection or no thermostat mode, nothing is raised. The threshold
            // cast truncates; for example, 25.9 gives 25.
            var mode = Device.GetThermostatMode();
            if (mode == null)
            {
                return;
            }

            TempThreshold = (int)mode.TempThreshold;
            RaisePropertyChanged(nameof(TempThreshold));
            RaisePropertyChanged(nameof(IsThermostatAutoModeActivated));
        }

        #endregion

        #region Методы

        private async void Deactivate()
        {
            // Device must be set when the command runs.
            await _fanService.ClearAutomaticMode(Device.DeviceId, DeviceMode.Thermostat);
        }

        #endregion
    }
}
