/*
 * Adds a cancel command to the power-on timer view model. Running it asks the fan service to clear
 * the scheduled-start automatic mode on the current device.
 */
using Prism.Commands;
using Prism.Events;
using Cyrivia.HomeActiveModes.ViewModels;
using Cyrivia.Models;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    internal class PowerOnActivatedTimerSettingsViewModel : PowerOnTimerViewModel
    {
        public System.Windows.Input.ICommand CancelCommand { get; }

        public PowerOnActivatedTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            CancelCommand = new DelegateCommand(ExecuteCancelCommand);
        }

        private async void ExecuteCancelCommand()
        {
            await _fanService.ClearAutomaticMode(Device.DeviceId, DeviceMode.ScheduledStart);
        }
    }
}
