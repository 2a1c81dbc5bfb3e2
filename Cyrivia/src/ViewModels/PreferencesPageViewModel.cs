/*
 * View model behind the device preferences page. Its commands navigate to the sensor and rename
 * pages, change the temperature unit and convection delta through the fan service, and forget the
 * device. Most commands read the current Device without a null check, so Device must already be
 * set when they run.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using Cyrivia.Models;
using Cyrivia.Services;
using Cyrivia.Utility;

namespace Cyrivia.ViewModels
{
    internal class PreferencesPageViewModel : PageDeviceAwareViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;

        public System.Windows.Input.ICommand ShowConnectedSensorsCommand { get; }

        public System.Windows.Input.ICommand SetUnitsScaleCommand { get; }

        public System.Windows.Input.ICommand SetConvectionDeltaCommand { get; }

        public System.Windows.Input.ICommand RenameDeviceCommand { get; }

        public System.Windows.Input.ICommand ForgetDeviceCommand { get; }

        public PreferencesPageViewModel(IFanService fanService, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService pageDialogService)
            : base(fanService, eventAggregator)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;

            ShowConnectedSensorsCommand = new DelegateCommand(ShowConnectedSensors);
            SetUnitsScaleCommand = new DelegateCommand<TempMode?>(SetUnitsScale);
            SetConvectionDeltaCommand = new DelegateCommand(SetConvectionDelta);
            RenameDeviceCommand = new DelegateCommand(RenameDevice);
            ForgetDeviceCommand = new DelegateCommand(ForgetDevice);
        }

        private void ShowConnectedSensors()
        {
            _navigationService.NavigateWithDeviceIdAsync(NavServiceKeys.ConnectedSensors, Device);
        }

        private async void SetUnitsScale(TempMode? newUnit)
        {
            // Value throws InvalidOperationException when the command runs with no parameter.
            await _fanService.SetTempUnit(Device.DeviceId, newUnit.Value);
        }

        private async void SetConvectionDelta()
        {
            // Choices are whole Celsius steps from 1 to ConvectionDeltaMax, shown times 1.8 in
            // Fahrenheit: with 5, this lists 1 to 5, or 1.8, 3.6 and so on up to about 9.
            var items = Enumerable.Range(1, Constants.ConvectionDeltaMax)
                .Select(i => (i * (Device.TempMode == TempMode.Fahrenheit ? 1.8 : 1)).ToString())
                .ToArray();

            var result = await _pageDialogService.DisplayActionSheetAsync(Properties.Resources.ConvectionDeltaPickerTitle
                , Properties.Resources.CancelBtn
                , null
                , items);

            // The cancel text, or null on dismissal, fails to parse and ends the method.
            // Formatting and parsing both use the current culture, so the chosen numbers read back
            // the same way.
            if (!double.TryParse(result, out var value)) return;

            if (Device.TempMode == TempMode.Fahrenheit) value /= 1.8;

            // Dividing by 1.8 and rounding recovers the Celsius step, so a picked value near 5.4
            // becomes 3.
            await _fanService.SetTargetDelta(Device.DeviceId, (int)Math.Round(value));
        }

        private void RenameDevice()
        {
            // Starts from a query string holding cancelable=true, then adds the device id and name
            // before navigating to the save-device page.
            var nav = new NavigationParameters("cancelable=true");
            nav.WithDeviceIdAndName(Device.DeviceId, Device.Name);
            _navigationService.NavigateAsync(NavServiceKeys.PairingSaveDevice, nav);
        }

        private async void ForgetDevice()
        {
            var confirmation = await _pageDialogService.DisplayAlertAsync(
                Properties.Resources.ConfirmationTitle
                , Properties.Resources.RemoveDeviceConfirmationText
                , Properties.Resources.OKBtn
                , Properties.Resources.CancelBtn);

            if (!confirmation) return;

            await _fanService.ForgetDevice(Device.DeviceId);
            if (_fanService.Devices.Count > 0)
            {
                await _navigationService.GoBackAsync();
            }
            else
            {
                await _navigationService.NavigateAsync(NavServiceKeys.Pairing);
            }
        }
    }
}
