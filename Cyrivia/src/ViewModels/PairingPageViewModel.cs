/*
 * Runs the discovery step of pairing. A new navigation starts a scan and subscribes to
 * device-found events; the first device found stops the scan and enables the select command.
 * Leaving the page or the app going to sleep stops the scan, and resuming restarts it only if
 * nothing was found yet. Selecting moves on to the save-device page, either as a pushed page or as
 * a new navigation root, depending on whether pairing was opened as cancelable.
 */
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System.Windows.Input;
using Cyrivia.Models;
using Cyrivia.Services;
using Cyrivia.Utility;

namespace Cyrivia.ViewModels
{
    public class PairingPageViewModel : BindableBase, INavigatedAware, IApplicationLifecycleAware
    {
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IFanService _fanService;

        public string DeviceId { get; private set; }
        public string Name { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsCancelable { get; private set; }

        public ICommand SelectDeviceCommand { get; }
        public ICommand TestCommand { get; }

        public PairingPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IFanService fanService)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            _fanService = fanService;

            // ObservesProperty re-checks can-execute when IsConnected is raised in OnDeviceFound.
            SelectDeviceCommand = new DelegateCommand(ExecuteSelectDevice, () => IsConnected)
                .ObservesProperty(() => IsConnected);
            TestCommand = new DelegateCommand(() => _fanService.NotifyWatchExtension(""));
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a fresh arrival resets state and scans. Coming back from the save page leaves
            // the found device in place.
            if (parameters.GetNavigationMode() != NavigationMode.New)
                return;

            // Only the presence of the cancelable key matters, not its value.
            IsCancelable = parameters.ContainsKey("cancelable");
            IsConnected = false;
            RaisePropertyChanged(nameof(IsCancelable));

            StartScan();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            StopScan();
        }

        public void OnSleep()
        {
            StopScan();
        }

        public void OnResume()
        {
            if (!IsConnected)
                StartScan();
        }

        private void StartScan()
        {
            _eventAggregator.GetEvent<DeviceFoundEvent>().Subscribe(OnDeviceFound);
            _fanService.StartScan();
        }

        private void StopScan()
        {
            _eventAggregator.GetEvent<DeviceFoundEvent>().Unsubscribe(OnDeviceFound);
            _fanService.StopScan();
        }

        private void OnDeviceFound(DeviceFound device)
        {
            DeviceId = device.DeviceId;
            Name = device.Name;

            // Stopping here means only the first device found in a scan is offered.
            StopScan();

            IsConnected = true;
            RaisePropertyChanged(nameof(IsConnected));
        }

        private void ExecuteSelectDevice()
        {
            // Cancelable pairing pushes the save page and keeps the back stack. Otherwise the
            // leading slash makes the save page the new navigation root.
            if (IsCancelable)
                _navigationService.NavigateAsync(NavServiceKeys.PairingSaveDevice, new NavigationParameters("cancelable=true").WithDeviceIdAndName(DeviceId, Name));
            else
                _navigationService.NavigateWithDeviceIdNameAsync($"/{NavServiceKeys.PairingSaveDevice}", DeviceId, Name);
        }
    }
}
