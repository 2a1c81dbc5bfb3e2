/*
 * Adds a cancel command to the power-off timer settings. It clears the device's scheduled-stop
 * mode through the fan service.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Windows.Input;
using Cyrivia.HomeActiveModes.ViewModels;
using Cyrivia.Models;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    class PowerOffActivatedTimerSettingsViewModel : PowerOffTimerViewModel
    {
        public ICommand CancelCommand { get; }

        public PowerOffActivatedTimerSettingsViewModel(IFanService fanService, IEventAggregator eventAggregator)
            : base(fanService, eventAggregator)
        {
            CancelCommand = new DelegateCommand(ExecuteCancelCommand);
        }

        private async void ExecuteCancelCommand()
        {
            // Uses the Device loaded by the base class, so a device must already be set.
            await _fanService.ClearAutomaticMode(Device.DeviceId, DeviceMode.ScheduledStop);
        }
    }
}
