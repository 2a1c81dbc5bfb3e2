/*
 * Supplies a settings page with the stored temperature gap of the differential mode, read on each
 * device change of a connected device.
 */
using Prism.Events;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    public class SensorTempDiffSettingsViewModel : PageDeviceAwareViewModel
    {
        #region Конструкторы

        public SensorTempDiffSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        #endregion

        #region Свойства

        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        public double? TempDiff { get; private set; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // The value is null when the device has no differential mode. IsLoading turns false on
            // the first connected change and never goes back to true.
            TempDiff = Device.GetTemperatureDifferentialMode()?.TempDiff;
            RaisePropertyChanged(nameof(TempDiff));
            IsLoading = false;
        }

        #endregion

        /// <summary>
        /// Starts as true, so the page shows loading until a connected device is seen.
        /// </summary>
        private bool _isLoading = true;
    }
}
