/*
 * Keeps a set of generated fans in memory. The constructor creates eight of them. Each device
 * method looks the device up by id, returns false when none matches, changes it, and then calls
 * RaiseDeviceChanged, which saves the whole list as JSON to Preferences and publishes a
 * DeviceChangedEvent. Pairing adds a generated device, forgetting removes one, and scanning
 * publishes a DeviceFoundEvent with a random id every five seconds until stopped. Of the
 * task-returning methods only SetDeviceName actually waits; the rest finish before they return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Unity;
using Cyrivia.Models;
using Cyrivia.Services.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyrivia.Services
{
    public class MockFanService : IFanService
    {
        private const bool _generateDevices = true;
        /// <summary>
        /// With a fixed seed, the generated ids, coin-flip states and scan ids repeat the same
        /// sequence on every run as long as calls come in the same order; being static, it is
        /// shared by all instances.
        /// </summary>
        private static readonly Random _rnd = new Random(1979);

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// The live device list, which both saving and event publishing read in full after each
        /// change.
        /// </summary>
        private readonly List<FanDevice> _fanDevices = new List<FanDevice>();

        public MockFanService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Eight devices cover every mix of connection state, power and oscillation. The order
            // of calls matters because each name is numbered from the list's current count, so
            // this first one becomes "1. Connec isOn:True isOsc:True".
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Connected, true, true));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Connected, true, false));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Connected, false, true));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Connected, false, false));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Disconnected, true, true));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Disconnected, true, false));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Disconnected, false, true));
            _fanDevices.Add(CreateMockDeviceConnected(ConnectionState.Disconnected, false, false));
        }

        /// <summary>
        /// Each read builds a new read-only wrapper over the live list rather than a copy, so later
        /// additions and removals show through it, but callers cannot change the list with it.
        /// </summary>
        public IReadOnlyList<FanDevice> Devices => new ReadOnlyCollection<FanDevice>(_fanDevices);
        public bool IsScanning { get; set; }

        /// <summary>
        /// Loops forever on the first device, every five seconds. When GetActiveMode finds no
        /// scheduled-stop mode, it builds one for a one-minute stop from now with false as the last
        /// argument. When the mode it finds is not IsActive, it rebuilds it from the device's
        /// stored StopIn with true. Otherwise it resends the mode it found. Each result goes
        /// through SetOrUpdateAutomaticMode, so it is saved and announced; First throws if the list
        /// is empty.
        /// </summary>
        private async void StartUpdating()
        {
            while (true)
            {
                await Task.Delay(TimeSpan.FromSeconds(5));
                var device = Devices.First();
                var scheduledStopMode = device.GetActiveMode(DeviceMode.ScheduledStop);
                if (scheduledStopMode == null)
                {
                    var stopIn = TimeSpan.FromMinutes(1);
                    var startTime = DateTime.Now;
                    scheduledStopMode = new ScheduledStopMode(stopIn, startTime, false).ToAutomaticMode();
                }
                else if (!scheduledStopMode.IsActive)
                {
                    var stopMode = device.GetScheduledStopMode();
                    var startTime = DateTime.Now;
                    scheduledStopMode = new ScheduledStopMode(stopMode.StopIn, startTime, true).ToAutomaticMode();
                }

                await SetOrUpdateAutomaticMode(device.DeviceId, scheduledStopMode);
            }
        }

        public FanDevice GetDevice(string deviceId)
        {
            // Linear search on exact id, returning null when no device matches; the device methods
            // turn that null into a false result.
            return _fanDevices.FirstOrDefault(d => d.DeviceId == deviceId);
        }

        /// <summary>
        /// Returns true for a known device even when it had no mode of that kind; only a real
        /// removal saves the list and raises an event.
        /// </summary>
        public Task<bool> ClearAutomaticMode(string deviceId, DeviceMode mode)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            var existingMode = device?.ActiveModes.Where(m => m.Mode == mode).FirstOrDefault();
            if (existingMode != null)
            {
                device?.ActiveModes.Remove(existingMode);
                RaiseDeviceChanged(device);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Removal is saved directly rather than through RaiseDeviceChanged, so no
        /// DeviceChangedEvent goes out.
        /// </summary>
        public Task<bool> ForgetDevice(string deviceId)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            _fanDevices.Remove(device);

            // An emptied list deletes the stored key instead of saving "[]".
            if (_fanDevices.Count > 0)
            {
                Preferences.Set(PreferenceKeys.DevicesKey, JsonConvert.SerializeObject(_fanDevices));
            }
            else
            {
                Preferences.Remove(PreferenceKeys.DevicesKey);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// An id already in the list succeeds with no change. A new id gets a generated device with
        /// random power, oscillation and connection, which is neither saved nor announced here; it
        /// reaches Preferences on the next RaiseDeviceChanged.
        /// </summary>
        public Task<bool> PairDevice(string deviceId)
        {
            if (GetDevice(deviceId) != null)
            {
                return Task.FromResult(true);
            }

            var newDevice = CreateMockDevice(deviceId);
            _fanDevices.Add(newDevice);
            return Task.FromResult(true);
        }

        public async Task<bool> SetOrUpdateAutomaticMode(string deviceId, AutomaticMode mode)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return false;
            }

            //these two modes cannot co-exist
            if (mode.Mode == DeviceMode.TemperatureDifferential)
            {
                // Each clear can save and publish on its own, so switching between these two modes
                // can raise two change events for one call.
                await ClearAutomaticMode(deviceId, DeviceMode.Thermostat);
            }
            else if (mode.Mode == DeviceMode.Thermostat)
            {
                await ClearAutomaticMode(deviceId, DeviceMode.TemperatureDifferential);
            }

            // An existing mode of the same kind is updated in place, copying only TargetValue,
            // CurrentValue and IsActive, and the passed object is then dropped. It is added only
            // when no mode of that kind exists, so this path keeps at most one mode per kind.
            var existingMode = device.ActiveModes.Where(m => m.Mode == mode.Mode).FirstOrDefault();
            if (existingMode != null)
            {
                existingMode.TargetValue = mode.TargetValue;
                existingMode.CurrentValue = mode.CurrentValue;
                existingMode.IsActive = mode.IsActive;
            }
            else
            {
                device.ActiveModes.Add(mode);
            }

            RaiseDeviceChanged(device);
            return true;
        }

        public async Task<bool> SetDeviceName(string deviceId, string name)
        {
            // The name is checked before the device lookup, so a blank or whitespace name fails
            // even for a known id.
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            var device = GetDevice(deviceId);
            if (device == null)
            {
                return false;
            }

            // The rename and its change event arrive two seconds after the call, while the other
            // setters apply before returning.
            await Task.Delay(TimeSpan.FromSeconds(2));

            device.Name = name;
            RaiseDeviceChanged(device);
            return true;
        }

        public Task<bool> SetOscillationState(string deviceId, OnOff newState, bool setToMiddle)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.Oscillation = newState;
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        public Task<bool> SetOscillationSpeed(string deviceId, OscillationSpeed oscillationSpeed)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.OscillationSpeed = oscillationSpeed;
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Switch the group power on/off
        /// </summary>
        /// <param name="deviceId">Device ID to switch</param>
        /// <param name="newState">The new state</param>
        /// <returns>True if success</returns>
        public Task<bool> SetPowerState(string deviceId, OnOff newState)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.Power = newState;
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        public Task<bool> SetSpeed(string deviceId, FanDeviceSpeed speed)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            // An equal speed returns true without rewriting storage or publishing anything.
            if (device.Speed.Equals(speed))
            {
                return Task.FromResult(true); //no change, don't even make the call
            }

            //optimistic response
            device.SetSpeed(speed);
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        public Task<bool> RemoveSensors(string deviceId)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.RemoveSensors();
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the A or B sensor
        /// </summary>
        /// <param name="deviceId">Device ID to set the sensors for</param>
        /// <param name="sensorIndex">
        /// 0=A
        /// 1=B
        /// </param>
        /// <param name="selectedTemperatureSensor"></param>
        /// <returns></returns>
        public Task<bool> SetSensor(string deviceId, int sensorIndex, TemperatureSensor selectedTemperatureSensor)
        {
            var device = GetDevice(deviceId);
            if (device == null)
            {
                return Task.FromResult(false);
            }

            // Matches by name against the device's own sensors and stores that instance, not the
            // one passed in; First throws InvalidOperationException when no sensor has that name.
            var localSensor = device.TempSensors.First(s => s.Name == selectedTemperatureSensor.Name);
            // Only 0 selects sensor A; every other index, including negative ones, sets sensor B.
            if (sensorIndex == 0)
            {
                device.TempSensorA = localSensor;
            }
            else
            {
                device.TempSensorB = localSensor;
            }

            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the target delta for the device
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="targetDelta">Target delta</param>
        /// <returns></returns>
        public Task<bool> SetTargetDelta(string deviceId, int targetDelta)
        {
            // Same result as GetDevice, but taken from the read-only view; the delta is stored
            // exactly as given, with no range check.
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.TargetDelta = targetDelta;
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the temperature reporting mode.
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="newUnit">New mode.</param>
        public Task<bool> SetTempUnit(string deviceId, TempMode newUnit)
        {
            // The unit is stored as given and announced like every other device change.
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
            {
                return Task.FromResult(false);
            }

            device.TempMode = newUnit;
            RaiseDeviceChanged(device);
            return Task.FromResult(true);
        }

        public void StartScan()
        {
            // This guard stops a second call from starting another timer while one is already
            // running.
            if (IsScanning)
            {
                return;
            }

            IsScanning = true;

            // Device.StartTimer repeats while the callback returns true. Because IsScanning is
            // read only after publishing, one more DeviceFound event still goes out on the next
            // tick after StopScan.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                // Resolved from the running PrismApplication's container on every tick; the cast
                // throws if Application.Current is not a PrismApplication.
                var eventAggregator = ((PrismApplication)Application.Current).Container.Resolve(typeof(IEventAggregator)) as IEventAggregator;
                // Each found device gets a new non-negative random integer as its id and no name.
                eventAggregator.GetEvent<DeviceFoundEvent>().Publish(new DeviceFound { DeviceId = _rnd.Next().ToString(), Name = null });
                return IsScanning;
            });
        }

        public void StopScan()
        {
            // Only clears the flag; the running timer sees it on its next tick and stops.
            IsScanning = false;
        }

        /// <summary>
        /// An unknown id gives false; an unchanged state returns true without saving or publishing.
        /// </summary>
        private Task<bool> SetConnectionState(string deviceId, ConnectionState newConnectionState)
        {
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
            {
                return Task.FromResult(false);
            }

            if (newConnectionState != device.ConnectionState)
            {
                device.SetConnectionState(newConnectionState);
                RaiseDeviceChanged(device);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// The name is "Name " plus the id, so id "42" gives "Name 42". Power, oscillation and
        /// connection each come from a coin flip on the shared Random, speed is High, and the four
        /// positional arguments after speed are null.
        /// </summary>
        private static FanDevice CreateMockDevice(string deviceId)
        {
            var device = new FanDevice(
                     deviceId: deviceId,
                     name: $"Name {deviceId}",
                     power: _rnd.Next(0, 2) == 1 ? OnOff.On : OnOff.Off,
                     oscillation: _rnd.Next(0, 2) == 1 ? OnOff.On : OnOff.Off,
                     oscillationSpeed: OscillationSpeed.Medium,
                     oscillationStartAngle: 0,
                     oscillationStopAngle: 180,
                     speed: FanDeviceSpeed.High,
                     null,
                     null,
                     null,
                     null,
                     TempMode.Celsius,
                     0,
                     DateTime.Now);
            device.SetConnectionState(_rnd.Next(0, 2) == 1 ? ConnectionState.Connected : ConnectionState.Disconnected);
            return device;
        }

        /// <summary>
        /// Builds a device with three sensors, with A the first and B the second, Medium speed and
        /// Celsius; its id is the next random integer. Substring(0, 6) cuts the state name to
        /// "Connec" or "Discon".
        /// </summary>
        private FanDevice CreateMockDeviceConnected(ConnectionState connectionState, bool isOn, bool isOscillating)
        {
            // For example, with two devices already listed the count is 3, and the third
            // constructor call yields "3. Connec isOn:False isOsc:True".
            var deviceCount = _fanDevices.Count + 1;
            var deviceName = $"{deviceCount}. {connectionState.ToString().Substring(0, 6)} " +
                                               $"isOn:{isOn} isOsc:{isOscillating}";

            var tempSensors = CreateMockTemperatureSensors(3);

            var device = new FanDevice(
                         deviceId: _rnd.Next().ToString(),
                         name: deviceName,
                         power: isOn ? OnOff.On : OnOff.Off,
                         oscillation: isOscillating ? OnOff.On : OnOff.Off,
                         oscillationSpeed: OscillationSpeed.Medium,
                         oscillationStartAngle: 0,
                         oscillationStopAngle: 180,
                         speed: FanDeviceSpeed.Medium,
                         tempSensors: tempSensors,
                         tempSensorA: tempSensors[0],
                         tempSensorB: tempSensors[1],
                         null,
                         TempMode.Celsius,
                         1,
                         DateTime.Now)

            {
                TempSensorA = tempSensors[0],
                TempSensorB = tempSensors[1]
            };
            device.SetConnectionState(connectionState);

            return device;
        }

        /// <summary>
        /// Take caps the result at three sensors. The second reads six below MaxTemperature and the
        /// third MinTemperature, with RSSI 20, 10 and 5; CreateMockDeviceConnected indexes [1], so
        /// it needs a count of at least 2.
        /// </summary>
        private static IList<TemperatureSensor> CreateMockTemperatureSensors(int count)
        {
            return new[]
            {
                new TemperatureSensor("Temp Sensor 1", TemperatureSensor.MaxTemperature) { Rssi = 20 },
                new TemperatureSensor("Temp Sensor 2", TemperatureSensor.MaxTemperature - 6) { Rssi = 10 },
                new TemperatureSensor("Temp Sensor 3", TemperatureSensor.MinTemperature) { Rssi = 5 }
            }.Take(count).ToList();
        }

        /// <summary>
        /// Saves the whole list, not just the changed device, before publishing; the event carries
        /// only the device id and a null second argument.
        /// </summary>
        private void RaiseDeviceChanged(FanDevice device)
        {
            Preferences.Set(PreferenceKeys.DevicesKey, JsonConvert.SerializeObject(_fanDevices));
            _eventAggregator.GetEvent<DeviceChangedEvent>().Publish(new DeviceEventArgs(device.DeviceId, null));
        }

        /// <summary>
        /// The pause and resume hooks have no effect on the devices or the scan.
        /// </summary>
        public void ApplicationPause()
        {
        }

        public void ApplicationResume()
        {
        }

        /// <summary>
        /// Reports false for every device without looking at it.
        /// </summary>
        public Task<bool> VerifyUpdateFirmware(FanDevice device)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Reports success at once without starting anything.
        /// </summary>
        public Task<bool> StartBleService()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reports success for any id, known or not.
        /// </summary>
        public Task<bool> CalibrateSensors(string deviceId)
        {
            return Task.FromResult(true);
        }

        public void NotifyWatchExtension(string deviceId)
        {
        }
    }
}
