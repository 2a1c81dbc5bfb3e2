/*
 * Shows the device's target temperature difference, refreshed on each device change while the
 * device is connected and has both temperature sensors.
 */
using Prism.Events;
using Cyrivia.Services;
using Cyrivia.ViewModels;

namespace Cyrivia.HomeActiveModes.ViewModels
{
    internal class TempDiffViewModel : DeviceAwareViewModel
    {
        #region Конструкторы

        public TempDiffViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
        }

        #endregion

        #region Свойства

        public double TempDiff { get; private set; }

        #endregion

        #region Переопределенные методы

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
            {
                return;
            }

            // If either sensor is missing, TempDiff keeps its previous value and no change is
            // raised.
            if (Device.TempSensorA == null || Device.TempSensorB == null)
            {
                return;
            }

            // The value comes from TargetDelta, not from the sensor readings.
            TempDiff = Device.TargetDelta;
            RaisePropertyChanged(nameof(TempDiff));
        }

        #endregion
    }
}
