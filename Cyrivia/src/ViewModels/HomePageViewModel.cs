/*
 * Drives the home page. It owns a device list and a DeviceViewModel for the current device,
 * restores which device is current on navigation, and opens the settings pages. On a new
 * navigation the device comes from a deviceId parameter, else from the stored preference, else
 * from the first listed device; on returning from a child page the current device is fetched
 * again. SetCurrentDevice stores the choice, re-initializes the device view model and notifies the
 * watch extension. The settings and oscillation commands first require a connected current device
 * and otherwise show a dialog.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Mvvm;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.Services;
using Cyrivia.Utility;

namespace Cyrivia.ViewModels
{
    class HomePageViewModel : BindableBase, INavigatedAware
    {
        private readonly INavigationService _navigationService;
        private readonly IFanService _fanService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;

        public DeviceListViewModel DeviceList { get; }

        public DeviceViewModel CurrDevice { get; private set; }

        public ICommand ShowPowerTimerSettingsCommand { get; }
        public ICommand ShowAutomaticControlsSettingsCommand { get; }
        public ICommand ShowPreferencesCommand { get; }
        public ICommand ShowInfoCommand { get; }

        public ICommand SetOscillationSpeeedCommand { get; }

        public HomePageViewModel(
            INavigationService navigationService,
            IFanService fanService,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _fanService = fanService;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;

            // Selecting a device in the list routes to SetCurrentDevice with that device's id.
            DeviceList = new DeviceListViewModel(navigationService, _fanService,
                new DelegateCommand<FanDevice>((d) => { SetCurrentDevice(d.DeviceId); }), eventAggregator);
            CurrDevice = new DeviceViewModel(_fanService, eventAggregator);

            ShowPowerTimerSettingsCommand = new DelegateCommand(() =>
            {
                CheckIfDeviceIsConnectedAndExecute(() => ShowPowerTimerSettings());
            });
            ShowAutomaticControlsSettingsCommand = new DelegateCommand(() =>
            {
                CheckIfDeviceIsConnectedAndExecute(() => ShowAutomaticControlsSettings());
            });

            ShowPreferencesCommand = new DelegateCommand(() =>
            {
                ShowPreferences();
            });
            ShowInfoCommand = new DelegateCommand(ShowInfo);
            SetOscillationSpeeedCommand = new DelegateCommand<OscillationSpeed?>((speed) =>
            {
                CheckIfDeviceIsConnectedAndExecute(() => SetOscillationSpeeed(speed));
            });
        }

        /// <summary>
        /// Runs the action only for a connected current device. Otherwise it shows an info dialog
        /// without awaiting it, so the command returns at once.
        /// </summary>
        private void CheckIfDeviceIsConnectedAndExecute(Action action)
        {
            if (CurrDevice?.Device?.IsConnected == true)
            {
                action();
                return;
            }

            _pageDialogService.DisplayAlertAsync(Resources.LblInfo, Resources.MessageDeviceNotConnected, Resources.OKBtn);
        }


        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters)
        {
            // The list is reloaded first, because the fallbacks below read DeviceList.Devices.
            DeviceList.Init();

            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.New:
                {
                    // Set device from parameter
                    if (parameters.TryGetValue<string>("deviceId", out var deviceId))
                        SetCurrentDevice(deviceId);
                    // or restore device from preferences
                    else
                    {
                        // The stored id is kept only if it still matches a listed device.
                        // Otherwise the first device is used, and with an empty list the id stays
                        // null.
                        string prefDeviceId = DeviceList.Devices
                            .Where((d) => d.DeviceId == Preferences.Get("DeviceId", null))
                            .FirstOrDefault()?.DeviceId;
                        if (prefDeviceId == null)
                            prefDeviceId = DeviceList.Devices.FirstOrDefault()?.DeviceId;
                        // With a null id, SetCurrentDevice still stores and sends the null but
                        // does not initialize the device view model.
                        SetCurrentDevice(prefDeviceId);
                    }
                }
                break;

                // When navigating from own child page
                case NavigationMode.Back:
                {
                    // Restore device state from device service
                    var device = _fanService.GetDevice(CurrDevice.Device?.DeviceId);
                    // If the fan service returns no device, the first listed device is used, or
                    // null if the list is empty.
                    if (device == null)
                        device = DeviceList.Devices.FirstOrDefault();
                    SetCurrentDevice(device?.DeviceId);
                }
                break;
            }
        }

        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters)
        {
            // Both unsubscribe from device events while another page covers this one. Coming back
            // runs the Back case, which initializes again.
            CurrDevice.Unitialize();
            DeviceList.Uninit();
        }

        private void SetCurrentDevice(string deviceId)
        {
            // The id is saved first, so the next new navigation restores this device.
            Preferences.Set("DeviceId", deviceId);
            // Calling Unitialize before Initialize avoids a second device-changed subscription on
            // the same view model.
            CurrDevice.Unitialize();
            if (!string.IsNullOrWhiteSpace(deviceId))
                CurrDevice.Initialize(deviceId);
            _fanService.NotifyWatchExtension(deviceId);
        }

        private void ShowPowerTimerSettings()
        {
            // Settings pages receive the current device through this navigation helper.
            _navigationService.NavigateWithDeviceIdAsync(NavServiceKeys.PowerTimerSettings, CurrDevice.Device);
        }

        private void ShowAutomaticControlsSettings()
        {
            // Automatic controls need both sensors. The checks stop at the first problem, so only
            // one dialog appears.
            if (CurrDevice.Device.TempSensorA == null || CurrDevice.Device.TempSensorB == null)
            {
                _pageDialogService.DisplayAlertAsync(
                    Resources.SelectSensorsFirstTitle,
                    Resources.SelectSensorsFirstText,
                    Resources.OKBtn);
                return;
            }

            // A sensor reporting Rssi 0 gets an error dialog naming it. Sensor A is checked before
            // sensor B.
            if (CurrDevice.Device.TempSensorA.Rssi == 0)
            {
                _pageDialogService.DisplayAlertAsync(
                    Resources.LblInfo,
                    String.Format(Resources.MessageErrorSensor, Resources.LblSensorA),
                    Resources.OKBtn);
                return;
            }

            if (CurrDevice.Device.TempSensorB.Rssi == 0)
            {
                _pageDialogService.DisplayAlertAsync(
                    Resources.LblInfo,
                    String.Format(Resources.MessageErrorSensor, Resources.LblSensorB),
                    Resources.OKBtn);
                return;
            }

            _navigationService.NavigateWithDeviceIdAsync(NavServiceKeys.AutomaticControlsSettings, CurrDevice.Device);
        }

        private void ShowInfo()
        {
            _navigationService.NavigateAsync(NavServiceKeys.About);
        }

        private void ShowPreferences()
        {
            _navigationService.NavigateWithDeviceIdAsync(NavServiceKeys.Preferences, CurrDevice.Device);
        }

        private void SetOscillationSpeeed(OscillationSpeed? oscillationSpeed)
        {
            // The command parameter must carry a value, since .Value on a null nullable throws.
            _fanService.SetOscillationSpeed(CurrDevice.Device.DeviceId, oscillationSpeed.Value);
        }
    }
}
