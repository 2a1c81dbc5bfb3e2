/*
 * Controls the currently selected fan. Its power, speed and oscillation commands call the fan
 * service, and a timer flag reflects whether a scheduled start or stop mode is active. It does not
 * respond to page navigation on its own; its owner calls the inherited Initialize and Unitialize.
 * A speed change is applied to the local device immediately, published to other listeners, and
 * sent to the service after a one-second delay.
 */
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Cyrivia.Models;
using Cyrivia.Services;
using Xamarin.Forms;

namespace Cyrivia.ViewModels
{
    public class DeviceViewModel : DeviceAwareViewModel
    {
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Pending speed to send. A non-null value means a send timer is already running.
        /// </summary>
        private FanDeviceSpeed _setSpeed;
        public bool IsTimerActivated { get; private set; }

        public ICommand TogglePowerCommand { get; }
        public ICommand SetDeviceSpeedCommand { get; }
        public ICommand ToggleOscillationCommand { get; }

        public bool IsConnected() => Device?.ConnectionState == ConnectionState.Connected;

        public DeviceViewModel(IFanService fanService, IEventAggregator eventAggregator) : base(fanService, eventAggregator)
        {
            _eventAggregator = eventAggregator;

            SetDeviceSpeedCommand = new DelegateCommand<FanDeviceSpeed>(SetDeviceSpeed);
            // ObservesProperty re-evaluates the can-execute check whenever Device is raised, so
            // the buttons follow the connection state.
            TogglePowerCommand = new DelegateCommand(TogglePower, IsConnected)
                .ObservesProperty(() => Device);
            ToggleOscillationCommand = new DelegateCommand<bool?>(ToggleOscillation, (_) => IsConnected())
                .ObservesProperty(() => Device);
        }

        protected override void OnDeviceChanged()
        {
            if (Device?.IsConnected != true)
                return;

            // Either scheduled mode being active counts as the timer being on.
            IsTimerActivated =
                Device.HasActiveMode(DeviceMode.ScheduledStart) ||
                Device.HasActiveMode(DeviceMode.ScheduledStop);
            RaisePropertyChanged(nameof(IsTimerActivated));
        }

        private void SetDeviceSpeed(FanDeviceSpeed newSpeed)
        {
            if (Device?.IsConnectedAndPoweredOn != true)
                return;

            // Debounce: the first change starts a one-shot timer, and later changes within that
            // second only overwrite _setSpeed. For example, three quick taps send just the last
            // speed, once.
            if (_setSpeed == null)
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(1000), OnTimerSetSpeed);

            _setSpeed = newSpeed;
            // The local copy is updated right away, so the UI shows the new speed before the
            // service is called.
            Device.Speed = (FanDeviceSpeed)newSpeed.Value;

            // inform other pages (temporary "Hack")
            _eventAggregator.GetEvent<DeviceChangedEvent>().Publish(new DeviceEventArgs(Device.DeviceId,
                    new List<string>() { "Speed" }));
        }

        private bool OnTimerSetSpeed()
        {
            _fanService.SetSpeed(Device.DeviceId, _setSpeed);
            _setSpeed = null;
            // Returning false stops the Xamarin.Forms timer after one run. Clearing _setSpeed lets
            // the next change start a new timer.
            return false;
        }

        private async void TogglePower()
        {
            if (Device == null)
                return;

            // Sends the opposite of the power state as it is known locally.
            await _fanService.SetPowerState(Device.DeviceId, Device.Power == OnOff.On ? OnOff.Off : OnOff.On);
        }

        private async void ToggleOscillation(bool? rotateToMiddle)
        {
            if (Device == null)
                return;

            // setToMiddle is true only for an argument of true; both null and false give false.
            await _fanService.SetOscillationState(
                Device.DeviceId, Device.Oscillation == OnOff.On ? OnOff.Off : OnOff.On,
                setToMiddle: rotateToMiddle == true);
        }
    }
}
