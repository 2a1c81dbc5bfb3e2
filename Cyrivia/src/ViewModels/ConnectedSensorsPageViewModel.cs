/*
 * Shows the device's two temperature sensor slots and offers commands to pick a sensor for a slot,
 * calibrate both sensors, or forget them. The slot list and the removal flag are rebuilt in
 * OnDeviceChanged, which the base class calls after loading the device and again after each
 * matching device-changed event. Every command confirms or warns through the page dialog service
 * before calling the fan service. Selecting a slot navigates to the sensor selection page with the
 * device id and the slot index.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.Services;
using Cyrivia.Utility;

namespace Cyrivia.ViewModels
{
    public class ConnectedSensorsPageViewModel : PageDeviceAwareViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// True when at least one of the two slots holds a sensor. It is recomputed only while the
        /// device is connected.
        /// </summary>
        public bool IsRemoveSensorsAvailable { get; private set; }

        public IEnumerable<SensorItem> SensorItems { get; private set; }

        public ICommand SelectSensorCommand { get; }
        public ICommand ForgetSensorsCommand { get; }
        public ICommand CalibrateSensorsCommand { get; }

        public ConnectedSensorsPageViewModel(
            IFanService fanService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            INavigationService navigationService) : base(fanService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
            ForgetSensorsCommand = new DelegateCommand(ForgetSensors);
            SelectSensorCommand = new DelegateCommand<SensorItem>(SelectSensor);
            CalibrateSensorsCommand = new DelegateCommand(CalibrateSensors);
        }

        protected override void OnDeviceChanged()
        {
            // A null or disconnected device leaves the previous list and flag unchanged.
            if (Device?.IsConnected != true)
                return;

            IsRemoveSensorsAvailable = Device.TempSensorA != null || Device.TempSensorB != null;
            RaisePropertyChanged(nameof(IsRemoveSensorsAvailable));
            // Slot 0 holds sensor A and slot 1 holds sensor B. A slot whose sensor is null still
            // gets an item, so the view always has two rows. A new list is built each time, and
            // the following property notification makes the binding re-read it.
            SensorItems = new List<SensorItem>(){
                new SensorItem(0, Device.TempSensorA),
                new SensorItem(1, Device.TempSensorB)
            };
            RaisePropertyChanged(nameof(SensorItems));
        }
        
        private async void CalibrateSensors()
        {
            // Both sensors must be present and valid. A missing sensor makes the ?. expression
            // null, which also fails the != true test.
            if (Device.TempSensorA?.IsValid() != true || Device.TempSensorB?.IsValid() != true)
            {
                await _pageDialogService.DisplayAlertAsync(
                    Resources.ErrorMsgBoxTitle,
                    Resources.CalibrateError,
                    Resources.OKBtn);

                return;
            }

            if (!await _pageDialogService.DisplayAlertAsync(
                Resources.ConfirmationTitle,
                Resources.CalibrateConfirm,
                Resources.OKBtn,
                Resources.CancelBtn))
            {
                return;
            }

            // The information dialog appears only when the service reports true. A false result
            // ends without a message.
            if (await _fanService.CalibrateSensors(Device.DeviceId))
            {
                await _pageDialogService.DisplayAlertAsync(
                    Resources.LblInfo,
                    Resources.CalibrateInfo,
                    Resources.OKBtn);
            }
        }

        private async void ForgetSensors()
        {
            // Nothing is removed unless the user confirms with OK.
            if (!await _pageDialogService.DisplayAlertAsync(
                Resources.ConfirmationTitle,
                Resources.ForgetSensorConfirmationText,
                Resources.OKBtn,
                Resources.CancelBtn))
            {
                return;
            }

            await _fanService.RemoveSensors(Device.DeviceId);
        }

        private async void SelectSensor(SensorItem sensorItem)
        {
            // Slot B (index 1) can be chosen only after slot A holds a sensor. This check reads
            // SensorItems, which exists only after a connected device has been seen in
            // OnDeviceChanged.
            if (sensorItem.Index == 1 && SensorItems.ElementAt(0).Sensor == null)
            {
                await _pageDialogService.DisplayAlertAsync(
                    Resources.SelectFirstSensorFirstTitle,
                    Resources.SelectFirstSensorFirstTxt,
                    Resources.OKBtn);
                return;
            }

            // The selection page receives the device id plus sensorIndex 0 or 1, which tells it
            // which slot to fill.
            await _navigationService.NavigateAsync(NavServiceKeys.SelectSensor,
                new NavigationParameters().WithDeviceId(Device.DeviceId).AddParam("sensorIndex", sensorItem.Index));
        }
    }
}
