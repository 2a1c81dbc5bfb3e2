/*
 * Supplies a settings page with the thermostat mode's threshold, read on each device change of a
 * connected device.
 */
using Prism.Events;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    internal class SensorTempThresholdSettingsViewModel : PageDeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempThresholdSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        #endregion

        #region Свойства

        public double? TempThreshold { get; private set; }

        /// <summary>
        /// True until the first connected device change, then false for good. The change is raised
        /// by hand because this setter raises nothing.
        /// </summary>
        public bool IsLoading { get; private set; } = true;

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // The value is null when the device has no thermostat mode, and it keeps its
            // fractional part here, unlike the panels.
            TempThreshold = Device?.GetThermostatMode()?.TempThreshold;
            RaisePropertyChanged(nameof(TempThreshold));
            IsLoading = false;
            RaisePropertyChanged(nameof(IsLoading));
        }

        #endregion
    }
}
