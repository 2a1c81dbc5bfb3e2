/*
 * View model for the automatic-controls settings page. It reuses the base class's device loading
 * and navigation handling. While the page is shown, it listens on MessagingCenter for a lost
 * temperature sensor and navigates back when that loss concerns the displayed device.
 */
using Prism.Events;
using Prism.Navigation;
using System;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.Services;
using Cyrivia.Utility;
using Xamarin.Forms;

namespace Cyrivia.ViewModels
{
    public class AutomaticControlsSettingsPageViewModel : PageDeviceAwareViewModel
    {
        private INavigationService _navigationService;

        public AutomaticControlsSettingsPageViewModel(
            IFanService fanService,
            IEventAggregator eventAggregator,
            INavigationService navigationService) : base(fanService, eventAggregator)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Subscribing on each arrival and unsubscribing on each departure keeps a single
            // handler per visit. The message matches only when the sender is a FanDevice and the
            // argument a TemperatureSensor.
            MessagingCenter.Subscribe<FanDevice, TemperatureSensor>(this, "lost_tempsensor", OnSensorLost);
        }

        public bool IsTempDiffVisible => false;

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            MessagingCenter.Unsubscribe<FanDevice, TemperatureSensor>(this, "lost_tempsensor");
        }

        private async void OnSensorLost(FanDevice device, TemperatureSensor sensor)
        {
            // Messages about other devices are ignored, so only a sensor loss on the displayed
            // device makes this page go back.
            if (Device == device)
                await _navigationService.GoBackAsync();
        }
    }
}
