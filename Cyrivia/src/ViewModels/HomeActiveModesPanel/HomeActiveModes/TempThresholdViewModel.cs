/*
 * Shows the threshold of the device's thermostat mode as a whole number, refreshed on each device
 * change of a connected device.
 */
using Prism.Events;
using Cyrivia.Services;
using Cyrivia.ViewModels;

namespace Cyrivia.HomeActiveModes.ViewModels
{
    internal class TempThresholdViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public TempThresholdViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        #endregion

        #region Свойства

        public int TempThreshold { get; private set; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // If there is no thermostat mode or no threshold, the old value stays and nothing is
            // raised.
            var threshold = Device.GetThermostatMode()?.TempThreshold;
            if (threshold == null)
            {
                return;
            }

            // The cast truncates toward zero; for example, 22.7 becomes 22.
            TempThreshold = (int)threshold.Value;
            RaisePropertyChanged(nameof(TempThreshold));
        }

        #endregion
    }
}
