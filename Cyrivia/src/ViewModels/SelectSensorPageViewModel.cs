/*
 * Page view model for choosing which temperature sensor fills slot 0 or 1 of the current device.
 * Navigation supplies the slot index. Each change on a connected device rebuilds the two slot
 * items from sensors A and B, together with the list of sensors used by neither slot. Picking a
 * sensor sends it to the fan service for that slot and then navigates back.
 */
using Prism.Commands;
using Prism.Events;
using Cyrivia.Models;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    public class SelectSensorPageViewModel : PageDeviceAwareViewModel
    {
        private readonly INavigationService _navigationService;

        public int SensorIndex { get; private set; }

        public IEnumerable<SensorItem> SensorItems { get; private set; }

        public IEnumerable<TemperatureSensor> AvailableSensors { get; private set; }

        public System.Windows.Input.ICommand SelectSensorCommand { get; }

        public SelectSensorPageViewModel(IFanService fanService, IEventAggregator eventAggregator, INavigationService navigationService)
            : base(fanService, eventAggregator)
        {
            _navigationService = navigationService;

            SelectSensorCommand = new DelegateCommand<TemperatureSensor>(SelectSensor);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The unboxing cast throws unless sensorIndex holds a boxed int.
            SensorIndex = (int)parameters["sensorIndex"];
            RaisePropertyChanged(nameof(SensorIndex));
            // The index is set before the base call, so SensorIndex is already in place if
            // OnDeviceChanged runs from there.
            base.OnNavigatedTo(parameters);
        }

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
                return;

            SensorItems = new List<SensorItem>
            {
                new SensorItem(0, Device.TempSensorA, SensorIndex),
                new SensorItem(1, Device.TempSensorB, SensorIndex)
            };
            RaisePropertyChanged(nameof(SensorItems));

            var usedSensors = new List<TemperatureSensor>();
            if (Device.TempSensorA != null) usedSensors.Add(Device.TempSensorA);
            if (Device.TempSensorB != null) usedSensors.Add(Device.TempSensorB);
            // Except removes sensors already assigned to either slot, using the type's equality,
            // and also drops duplicates from the result.
            AvailableSensors = Device.TempSensors.Except(usedSensors).ToList();
            RaisePropertyChanged(nameof(AvailableSensors));
        }

        private async void SelectSensor(TemperatureSensor selectedTemperatureSensor)
        {
            await _fanService.SetSensor(Device.DeviceId, SensorIndex, selectedTemperatureSensor);
            await _navigationService.GoBackAsync();
        }
    }
}
