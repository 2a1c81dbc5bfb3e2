/*
 * Code-behind for the home page that mirrors the selected fan device's state onto its visual
 * elements and passes user input back to the view model. Setting the binding context subscribes to
 * the current-device holder, and every change of its Device property redraws through
 * OnDeviceChanged, which toggles visibility, swaps image sources and starts or stops two named
 * rotation animations. Navigation and application-lifecycle callbacks are relayed to the device
 * modes panel. The slider, the oscillation-speed buttons and the device drop-down report to view
 * model commands or the device list.
 */
using System;
using Prism.AppModel;
using Prism.Navigation;
using Cyrivia.Utility;
using Cyrivia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Cyrivia.Models;
using Cyrivia.Controls;
using Cyrivia.Properties;

namespace Cyrivia.Views
{
    public partial class HomePage : ContentPage, IApplicationLifecycleAware, INavigatedAware
    {
        /// <summary>
        /// Keys under which the two repeating animations are registered, so the same key can be
        /// checked with AnimationIsRunning and passed to AbortAnimation.
        /// </summary>
        private const string _oscillationAnimHandle   = "OscillationAnim";
        private const string _fanAnimHandle           = "FanAnim";

        /// <summary>
        /// Null until a context is set; a context of another type makes this cast throw.
        /// </summary>
        private HomePageViewModel ViewModel => (HomePageViewModel)BindingContext;

        public HomePage()
        {
            InitializeComponent();

            // Adds 20 to the top padding on iOS below major version 11, so a top padding of 0
            // becomes 20 while the other sides stay the same.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11) {
                Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel == null) {
                return;
            }

            // Subscribes to the holder rather than the device, so replacing the device raises a
            // Device change.
            ViewModel.CurrDevice.PropertyChanged += CurrDevicePropertyChanged;

            // No change event fires for a device that is already present, so the page is drawn
            // now.
            OnDeviceChanged();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the page from being popped; false leaves the default back
            // handling.
            if (_dropDownDeviceList.IsExpanded) {
                _dropDownDeviceList.IsExpanded = false;
                return true; // handled
            }

            return false;
        }

        /// <summary>
        /// The modes panel must implement INavigatedAware, or this cast throws.
        /// </summary>
        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters)
        {
            ((INavigatedAware)_deviceModesPanel).OnNavigatedFrom(parameters);
        }

        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters)
        {
            ((INavigatedAware)_deviceModesPanel).OnNavigatedTo(parameters);
        }

        void IApplicationLifecycleAware.OnResume()
        {
            ((IApplicationLifecycleAware)_deviceModesPanel).OnResume();
        }

        void IApplicationLifecycleAware.OnSleep()
        {
            ((IApplicationLifecycleAware)_deviceModesPanel).OnSleep();
        }

        void CurrDevicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof yields just "Device", so changes to other holder properties are ignored.
            if (e.PropertyName == nameof(ViewModel.CurrDevice.Device)) {
                OnDeviceChanged();
            }
        }

        void OnDeviceChanged()
        {
            var device = ViewModel?.CurrDevice?.Device;

            // The panel is set before the null check, so it also receives null; the other elements
            // keep their last state.
            _deviceModesPanel.Device = device;

            if (device == null) {
                return;
            }

            bool isConnected = device.IsConnectedAndPoweredOn;

            _speedSliderView.IsVisible = isConnected;
            _fanLogo.Source = isConnected ? "cyrivia_on" : "cyrivia_off";

            if (isConnected) {
                // Without this check, every redraw would begin a new spin from 0 degrees.
                if (!_fanLogo.AnimationIsRunning(_fanAnimHandle)) {
                    _fanLogo.StartAnimation(_fanAnimHandle, v => _fanLogo.Rotation = v, 0, 360, TimeSpan.FromMilliseconds(2200), autoRepeat: true, autoReverse: false);
                }
            }
            else {
                // Aborting leaves the last animated angle, so the rotation is reset by hand.
                _fanLogo.AbortAnimation(_fanAnimHandle);
                _fanLogo.Rotation = 0;
            }

            _speedLabel.IsVisible = isConnected;
            _bottomPanel.IsVisible = isConnected;

            var fanPowerImg = _speedSliderView.GetTemplatedView("imgFanPower");
            // Oscillation is animated only while the device is connected and powered on and
            // oscillation is On.
            if (isConnected && device.Oscillation == OnOff.On) {
                if (!_fanBtn.AnimationIsRunning(_oscillationAnimHandle)) {
                    // Swings the button and the templated image together between -25 and 25
                    // degrees over 6000 ms, reversing at each end.
                    _fanBtn.StartAnimation(_oscillationAnimHandle, v => {
                        _fanBtn.Rotation = v;
                        fanPowerImg.Rotation = v;
                    }, -25, 25, TimeSpan.FromMilliseconds(6000), autoRepeat: true, autoReverse: true);
                }
            }
            else {
                _fanBtn.AbortAnimation(_oscillationAnimHandle);
                _fanBtn.Rotation = 0;
                fanPowerImg.Rotation = 0;
            }

            // Uses device.IsConnected instead of the powered-on check used above.
            _deviceModesPanel.IsVisible = device.IsConnected;

            bool isPowerTimerActive = device.HasActiveMode(DeviceMode.ScheduledStart) || device.HasActiveMode(DeviceMode.ScheduledStop);
            _imgBtnShowTimerSettings.Source = isPowerTimerActive ? "clock_on" : "clock";

            bool isAutoCtlActive = device.HasActiveMode(DeviceMode.TemperatureDifferential) || device.HasActiveMode(DeviceMode.Thermostat);
            _imgBtnShowAutoCtrlSettings.Source = isAutoCtlActive ? "spirale_on" : "spirale";
        }

        void FanSpeedSliderViewValueChanged(object sender, double newSpeed)
        {
            // The null-conditional chain makes the slider do nothing when the view model, the
            // holder or the command is missing.
            ViewModel?.CurrDevice?.SetDeviceSpeedCommand?.Execute(new FanDeviceSpeed(newSpeed));
        }

        void FanSpeedProgressFillViewSizeChanged(object sender, EventArgs e)
        {
            var fanPowerImg = _speedSliderView.GetTemplatedView("imgFanPower");

            // At a fill height of 150 the scale is 1: a height of 75 gives 0.5 and a height of 300
            // gives 2.
            fanPowerImg.Scale = ((View)sender).Height / 150;
        }

        void DeviceItemTapTapped(object sender, EventArgs e)
        {
            _dropDownDeviceList.IsExpanded = false;
        }

        void DropDownDeviceListExpandStateChanged(object sender, bool isExpanded)
        {
            ViewModel.DeviceList.ListenToDevices(isExpanded);
        }

        void OscillationSpeedCheckBoxClicked(object sender, EventArgs e)
        {
            var checkBox = (ToggleImageButton)sender;
            // The button's position picks the speed: 0 is Low, 1 is Medium and 2 is High. Any
            // other index, including -1 for a button that is not in the panel, throws.
            var iClickedBtn = _oscillationSpeedPanel.Children.IndexOf(checkBox);
            OscillationSpeed speed;

            switch (iClickedBtn) {
                case 0:
                    speed = OscillationSpeed.Low;
                    break;
                case 1:
                    speed = OscillationSpeed.Medium;
                    break;
                case 2:
                    speed = OscillationSpeed.High;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(iClickedBtn));
            }

            ViewModel.SetOscillationSpeeedCommand.Execute(speed);
        }
    }
}
