/*
 * Holds the list of paired fan devices for the home page. It takes the device-selection command
 * from its owner and adds a command that opens pairing. Init reloads the list from the fan
 * service. ListenToDevices subscribes to or unsubscribes from device-changed events, and an event
 * for a listed device triggers Init again so the bound list refreshes.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cyrivia.Models;
using Cyrivia.Services;
using Cyrivia.Utility;
using Cyrivia.ViewModels;

namespace Cyrivia.ViewModels
{
    class DeviceListViewModel : BindableBase
    {
        private readonly INavigationService _navigationService;
        private readonly IFanService _fanService;
        private readonly IEventAggregator _eventAggregator;

        public IEnumerable<FanDevice> Devices { get; private set; }
        public ICommand SetCurrentDeviceCommand { get; }
        public ICommand AddNewDeviceCommand { get; }

        public DeviceListViewModel(
            INavigationService navigationService,
            IFanService fanService,
            ICommand setCurrDeviceCmd,
            IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _fanService = fanService;
            _eventAggregator = eventAggregator;

            // The owner supplies this command, so choosing a device is handled outside the list.
            SetCurrentDeviceCommand = setCurrDeviceCmd;
            AddNewDeviceCommand = new DelegateCommand(AddNewDevice);
        }

        public void Init()
        {
            // The service's collection is assigned directly and announced again, so the view
            // re-reads it on every Init.
            Devices = _fanService.Devices;
            RaisePropertyChanged(nameof(Devices));
        }

        public void Uninit()
        {
            // Only unsubscribes; subscribing is left to callers of ListenToDevices(true).
            ListenToDevices(false);
        }

        public void ListenToDevices(bool listen)
        {
            if (listen)
                _eventAggregator.GetEvent<DeviceChangedEvent>().Subscribe(OnDeviceChanged);
            else
                _eventAggregator.GetEvent<DeviceChangedEvent>().Unsubscribe(OnDeviceChanged);
        }

        private void AddNewDevice()
        {
            // The cancelable=true parameter lets the pairing pages offer going back instead of
            // replacing the navigation stack.
            _navigationService.NavigateAsync(NavServiceKeys.Pairing, new NavigationParameters("cancelable=true"));
        }

        private void OnDeviceChanged(DeviceEventArgs deviceEventArgs)
        {
            // Only events for devices already in the list cause a reload.
            if (Devices.Any(d => d.DeviceId == deviceEventArgs.DeviceId))
                Init();
        }
    }
}
