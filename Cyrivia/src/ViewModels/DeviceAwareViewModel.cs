/*
 * Base class for view models bound to a single fan device. Initialize takes a device id, fetches
 * the device from the fan service, subscribes to device-changed events and then runs the
 * OnDeviceChanged hook. Unitialize unsubscribes again. Each event for the same device re-fetches
 * the device and runs the hook, so subclasses only override OnDeviceChanged to rebuild their own
 * state.
 */
using Prism.Events;
using Prism.Mvvm;
using System;
using Cyrivia.Models;
using Cyrivia.Services;

namespace Cyrivia.ViewModels
{
    public abstract class DeviceAwareViewModel : BindableBase, IInitializationAware
    {
        protected readonly IFanService _fanService;
        private readonly IEventAggregator _eventAggregator;

        public FanDevice Device { get; private set; }

        public DeviceAwareViewModel(IFanService fanService, IEventAggregator eventAggregator)
        {
            _fanService = fanService;
            _eventAggregator = eventAggregator;
        }

        public void Initialize(object initParam)
        {
            // The init parameter must be a string id; any other type throws on this cast.
            string deviceId = (string)initParam;
            Device = _fanService.GetDevice(deviceId);
            RaisePropertyChanged(nameof(Device));
            StartListeningToDeviceChanges();
            // The hook runs after subscribing, so subclasses see the initial device state even if
            // no event ever arrives.
            OnDeviceChanged();
        }

        public void Unitialize()
        {
            StopListeningToDeviceChanges();
        }

        protected virtual void OnInitialize(object initParam) { }

        protected virtual void OnUninitialize() { }

        protected virtual void OnDeviceChanged() { }

        protected virtual void OnStartedListeningToDeviceChanges() { }

        protected virtual void OnStoppedListeningToDeviceChanges() { }

        private void StartListeningToDeviceChanges()
        {
            _eventAggregator.GetEvent<DeviceChangedEvent>().Subscribe(OnDeviceChanged);
            OnStartedListeningToDeviceChanges();
        }

        private void StopListeningToDeviceChanges()
        {
            _eventAggregator.GetEvent<DeviceChangedEvent>().Unsubscribe(OnDeviceChanged);
            OnStoppedListeningToDeviceChanges();
        }

        /// <summary>
        /// Events for other devices are ignored. Device.DeviceId is read without a null check, so
        /// this relies on Initialize having found a device.
        /// </summary>
        private void OnDeviceChanged(DeviceEventArgs e)
        {
            if (e.DeviceId == Device.DeviceId)
            {
                Device = _fanService.GetDevice(e.DeviceId);
                RaisePropertyChanged(nameof(Device));

                OnDeviceChanged();
            }
        }
    }
}
