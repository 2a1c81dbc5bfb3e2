/*
 * Backs the panel for an inactive thermostat mode. The user edits an integer threshold that starts
 * at 20, and a command turns the thermostat mode on with it through the fan service.
 */
using Prism.Commands;
using Prism.Events;
using Cyrivia.Models;
using Cyrivia.Services;
using ICommand = System.Windows.Input.ICommand;

namespace Cyrivia.ViewModels
{
    internal class SensorTempThresholdDeactivatedViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempThresholdDeactivatedViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            ActivateCommand = new DelegateCommand(Activate);
        }

        #endregion

        #region Свойства

        public int TempThreshold
        {
            get => _tempThreshold;
            // The setter is public because this threshold is user input and is not read from the
            // device on changes.
            set => SetProperty(ref _tempThreshold, value);
        }

        public bool IsThermostatAutoModeActivated => Device?.HasActiveMode(DeviceMode.Thermostat) ?? false;
        public ICommand ActivateCommand { get; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // Only the activation flag is refreshed; the edited threshold is left as it is.
            RaisePropertyChanged(nameof(IsThermostatAutoModeActivated));
        }

        #endregion

        #region Методы

        private async void Activate()
        {
            // Device must be set when the command runs.
            var mode = new ThermostatMode(TempThreshold);
            await _fanService.SetOrUpdateAutomaticMode(Device.DeviceId, mode.ToAutomaticMode());
        }

        #endregion

        private int _tempThreshold = 20;
    }
}
