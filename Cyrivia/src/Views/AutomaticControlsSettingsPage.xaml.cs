/*
 * Code-behind for a settings page: it adds top padding on older iOS, then waits for its view model
 * to receive a device and, if that device's TempSensorA reports a nonzero Rssi, adds a
 * temperature-difference view from the page resources to the carousel.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AutomaticControlsSettingsPage : ContentPage {
        public AutomaticControlsSettingsPage ()
        {
            InitializeComponent ();
            // On iOS below version 11, only the top padding grows by 20, so a top of 0 becomes 20.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11) {
                this.Padding = new Thickness (this.Padding.Left, this.Padding.Top + 20, this.Padding.Right, this.Padding.Bottom);
            }
            (this.BindingContext as ViewModels.PageDeviceAwareViewModel).PropertyChanged += AutomaticControlsSettingsPage_PropertyChanged;
        }

        void AutomaticControlsSettingsPage_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Unsubscribing once Device is non-null means a later Device change cannot add the
            // same view again.
            if (e.PropertyName == "Device" && ((ViewModels.PageDeviceAwareViewModel)sender).Device != null) {
                (this.BindingContext as ViewModels.PageDeviceAwareViewModel).PropertyChanged -= AutomaticControlsSettingsPage_PropertyChanged;
                // A zero Rssi leaves the carousel without the temperature-difference view.
                if (((ViewModels.PageDeviceAwareViewModel)sender).Device.TempSensorA.Rssi != 0) {
                    _carouselView.Items.Add ((SensorTempDiffSettingsView)Resources ["_tempDiff"]);
                }
            }
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();
        }

        void CarouselViewSelectedItemIndexChanged (object sender, Cyrivia.Controls.CarouselViewSelectedItemIndexArgs e)
        {
            // _targetTempDiff is visible only while the second carousel item (index 1) is
            // selected.
            _targetTempDiff.IsVisible = e.SelectedItemIndex == 1;
        }
    }
}
