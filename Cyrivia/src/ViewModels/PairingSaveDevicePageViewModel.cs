/*
 * Lets the user name a found device and save it. A device already in the fan service's list is
 * only renamed, while a new one is paired, named and then shown on the home page. If pairing
 * fails, an error dialog appears and the flow returns either back or to the pairing page,
 * depending on the cancelable flag passed from the previous page. IsBusy stays true while the save
 * runs.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System.Linq;
using System.Windows.Input;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.Services;
using Cyrivia.Utility;

namespace Cyrivia.ViewModels
{
    public class PairingSaveDevicePageViewModel : BindableBase, INavigatedAware
    {
        private readonly INavigationService _navigationService;
        private readonly IFanService _fanService;
        private readonly IPageDialogService _pageDialogService;

        private string _deviceId;
        private string _name;
        private bool _isBusy;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public bool IsCancelable { get; private set; }

        public ICommand SaveDeviceCommand { get; }
        public ICommand CancelCommand { get; }

        public PairingSaveDevicePageViewModel(
            INavigationService navigationService,
            IFanService fanService,
            IPageDialogService pageDialogService)
        {
            _navigationService = navigationService;
            _fanService = fanService;
            _pageDialogService = pageDialogService;

            // The save button is re-checked whenever Name changes.
            SaveDeviceCommand = new DelegateCommand(SaveDevice, CanExecuteSaveDevice).ObservesProperty(() => Name);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Both values come from the previous page's navigation parameters, and the name field
            // starts with the found device's name.
            _deviceId = (string)parameters["deviceId"];
            Name = (string)parameters["deviceName"];
            IsCancelable = parameters.ContainsKey("cancelable");
            RaisePropertyChanged(nameof(IsCancelable));
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        private async void SaveDevice()
        {
            IsBusy = true;

            // A matching id means the device is already paired, so saving only renames it and goes
            // back.
            var existingDevice = _fanService.Devices.Where(d => d.DeviceId == _deviceId).FirstOrDefault();
            if (existingDevice != null)
            {
                await _fanService.SetDeviceName(_deviceId, Name);
                await _navigationService.GoBackAsync();
            }
            else
            {
                bool paired = await _fanService.PairDevice(_deviceId);
                // The name is sent whether or not pairing succeeded.
                await _fanService.SetDeviceName(_deviceId, Name);

                if (paired)
                {
                    // Home receives the new device id, which its New navigation case uses to make
                    // that device current.
                    await _navigationService.NavigateWithDeviceIdAsync(NavServiceKeys.Home, _deviceId);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(Resources.ErrorMsgBoxTitle,
                        Resources.ErrCannotPairWithDevice, Resources.OKBtn);

                    // Abort and go back
                    if (IsCancelable)
                        await _navigationService.GoBackAsync();
                    else
                        await _navigationService.NavigateAsync(NavServiceKeys.Pairing);
                }
            }

            // Reset after navigation has completed, including after the error dialog.
            IsBusy = false;
        }

        private bool CanExecuteSaveDevice()
        {
            // The name needs at least two characters and must not be all whitespace. For example,
            // "A" is rejected, "A1" is accepted, and " x" is accepted because spaces count toward
            // the length.
            return !string.IsNullOrWhiteSpace(Name) && Name.Length > 1;
        }
    }
}
