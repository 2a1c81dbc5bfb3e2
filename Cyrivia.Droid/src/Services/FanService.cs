/*
 * Keeps the app's list of paired fans in sync with the fans themselves over Bluetooth Low Energy,
 * and saves that list in preferences between runs. A continuous filtered LE scan feeds
 * OnDeviceFound. Scan results either reconnect known fans or offer a new nearby fan for pairing,
 * and a fan advertising the update name is handed to the firmware uploader. Android GATT callbacks
 * are posted to the UI thread, where they complete per-address TaskCompletionSource waiters or
 * route received values into the FanDevice model. The public setters copy the cached status bytes,
 * change a few positions and write them back. Each change is saved and published through Prism's
 * event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.OS;
using System.Threading;
using System.Threading.Tasks;
using Cyrivia.Models;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Services;
using Xamarin.Essentials;
using Plugin.CurrentActivity;
using Android.Content;
using System.Text;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Cyrivia.Droid.Services;
using Acr.UserDialogs;

namespace Cyrivia.Services
{
    /// <summary>
    /// Holds all connection state for every fan in one instance. The GATT callbacks only find their
    /// waiters through the dictionaries below, so the same instance must do both the calling and
    /// the receiving.
    /// </summary>
    class FanService : IFanService
    {
        /// <summary>
        /// Completed by UpdateValue when the buttonless update characteristic reports a value;
        /// VerifyUpdateFirmware waits on it for up to 8 seconds after sending the reboot byte.
        /// </summary>
        private TaskCompletionSource<bool> _rebootDFU;
        private IEventAggregator _ea;
        private IPageDialogService _dialogService;
        private Android.Bluetooth.BluetoothManager _bluetoothManager;
        private Android.Bluetooth.BluetoothAdapter _bluetoothAdapter;
        private Android.Bluetooth.BluetoothGatt _bluetoothGatt;
        private ScanCallBack _scannerCallback;

        /// <summary>
        /// Fans are found by this service UUID in the scan filter, and SetupDeviceConnection needs
        /// it to be present before a connection counts as set up.
        /// </summary>
        private readonly Java.Util.UUID WILLIWAWSERVICE = Java.Util.UUID.FromString("0bc70000-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID DFUSERVICE = Java.Util.UUID.FromString("0000FE59-0000-1000-8000-00805F9B34FB");
        private readonly Java.Util.UUID DEVICESERVICE = Java.Util.UUID.FromString("0000180A-0000-1000-8000-00805F9B34FB");
        private readonly Java.Util.UUID FIRMWAREREVISON = Java.Util.UUID.FromString("00002A26-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// The characteristics below belong to the fan service and are read, written or subscribed
        /// through WriteValue and SetupDeviceConnection; UpdateValue tells incoming values apart by
        /// comparing against these UUIDs.
        /// </summary>
        private readonly Java.Util.UUID COMMAND = Java.Util.UUID.FromString("0bc70001-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID FANCONTROL = Java.Util.UUID.FromString("0bc70002-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID SENSORS = Java.Util.UUID.FromString("0bc70003-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID SENSORLIST = Java.Util.UUID.FromString("0bc70004-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID ONLINETIME = Java.Util.UUID.FromString("0bc70005-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID FANSTATE = Java.Util.UUID.FromString("0bc70006-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID DEVICENAME = Java.Util.UUID.FromString("0bc70007-ac91-4a15-ae2d-4fad27e55276");
        private readonly Java.Util.UUID DFU = Java.Util.UUID.FromString("0000FE59-0000-1000-8000-00805F9B34FB");
        private readonly Java.Util.UUID BUTTONLESSWITHOUTBONDS = Java.Util.UUID.FromString("8EC90003-F315-4F60-9FB8-838830DAEA50");
        /// <summary>
        /// This is the standard Client Characteristic Configuration descriptor; writing the
        /// enable-notification or enable-indication value to it makes the peripheral push changes.
        /// </summary>
        private readonly Java.Util.UUID CLIENT_CHARACTERISTIC_CONFIG = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        private BGattCallback _gattCallaback;
        /// <summary>
        /// Live list of known fans, matched everywhere by DeviceId, which holds the Bluetooth
        /// address. It is persisted as JSON under the preference key used throughout.
        /// </summary>
        private readonly List<FanDevice> _fanDevices = new List<FanDevice>();
        /// <summary>
        /// Set only when an unknown fan is offered during scanning; PairDevice accepts only that
        /// address, and the connection handler uses it to recognise a pairing connection.
        /// </summary>
        private BluetoothDevice _pairDevice;
        /// <summary>
        /// GATT handle returned by ConnectGatt during pairing; OnConnectionStateChange compares the
        /// callback's gatt against it by reference, so only this exact connection creates a new
        /// FanDevice.
        /// </summary>
        private BluetoothGatt _pairGattDevice;
        /// <summary>
        /// Each of these four maps holds at most one pending waiter per device address for its kind
        /// of operation; starting a new operation replaces the old entry, so an earlier waiter can
        /// only finish by its own timeout.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<bool>> _discoverServices = new Dictionary<string, TaskCompletionSource<bool>>();
        private Dictionary<string, TaskCompletionSource<bool>> _characteristicRead = new Dictionary<string, TaskCompletionSource<bool>>();
        private Dictionary<string, TaskCompletionSource<bool>> _decriptorWrite = new Dictionary<string, TaskCompletionSource<bool>>();
        private Dictionary<string, TaskCompletionSource<bool>> _characteristicWrite = new Dictionary<string, TaskCompletionSource<bool>>();
        /// <summary>
        /// Non-null only while PairDevice is waiting; SetupDeviceConnection also checks it to skip
        /// the name read during pairing.
        /// </summary>
        private TaskCompletionSource<bool> _pairTask;
        /// <summary>
        /// Shared timeout for service discovery, characteristic reads and characteristic writes.
        /// </summary>
        private static TimeSpan TIMEOUT_COMMAND = System.TimeSpan.FromSeconds(5);
        /// <summary>
        /// Lets only one background save in RaiseDeviceChanged run at a time, so writes to the same
        /// preference key do not overlap.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        private FirmwareUpdate _updateFirmware = new FirmwareUpdate();
        private IProgressDialog _dialog;
        /// <summary>
        /// Shared guard between VerifyUpdateFirmware and UploadFirmware, so only one firmware
        /// prompt or upload is in progress at a time.
        /// </summary>
        private bool _isUploading = false;

        /// <summary>
        /// Read-only wrapper over the live list, so callers see later additions and removals
        /// without being able to modify the list themselves.
        /// </summary>
        public IReadOnlyList<FanDevice> Devices => _fanDevices.AsReadOnly();
        /// <summary>
        /// Only controls whether unknown fans are offered for pairing; the Bluetooth scan itself is
        /// started and stopped in ApplicationResume and ApplicationPause.
        /// </summary>
        public bool IsScanning { get; set; }

        /// <summary>
        /// Restores saved devices, wires the scan and GATT callback objects to this instance's
        /// handlers, and gets the Bluetooth adapter from the current activity, so an activity must
        /// exist when the service is built.
        /// </summary>
        public FanService(IEventAggregator eventAggregator, IPageDialogService dialogService)
        {
            var isMainThread = MainThread.IsMainThread;
            _ea = eventAggregator;
            _dialogService = dialogService;
            // A missing key or an empty stored string leaves the empty list from the field
            // initializer in place.
            if (Preferences.ContainsKey("fanDevicesKey"))
            {
                var devicesstring = Preferences.Get("fanDevicesKey", null);
                if (!string.IsNullOrEmpty(devicesstring))
                {
                    _fanDevices = JsonConvert.DeserializeObject<List<FanDevice>>(devicesstring);
                }
            }
            // Automatic modes are not kept between launches: each restored device starts with an
            // empty ActiveModes list until modes are set again.
            if (_fanDevices != null && _fanDevices.Count > 0)
            {
                foreach (var device in _fanDevices)
                {
                    device.ActiveModes.Clear();
                }
            }

            // Both single and batched scan results end up in OnDeviceFound.
            _scannerCallback = new ScanCallBack();
            _scannerCallback.ScanResult = new Action<ScanCallbackType, ScanResult>(OnScanResult);
            _scannerCallback.BatchScanResults = new Action<IList<ScanResult>>(OnBatchScanResults);

            // Each GATT event is forwarded with the device address as a string, which is the key
            // used by the waiter dictionaries and the device list.
            _gattCallaback = new BGattCallback();
            _gattCallaback.ConnectionStateChange = new Action<BluetoothGatt, GattStatus, ProfileState>(OnConnectionStateChange);
            _gattCallaback.ServicesDiscovered = new Action<string, GattStatus>(OnServiceDiscovered);
            _gattCallaback.CharacteristicRead = new Action<string, Java.Util.UUID, byte[], GattStatus>(OnCharacteristicRead);
            _gattCallaback.CharacteristicChanged = new Action<string, Java.Util.UUID, System.Byte[]>(OnCharacteristicChanged);
            _gattCallaback.DescriptorWrite = new Action<string, GattStatus>(OnDescriptorWrite);
            _gattCallaback.CharacteristicWrite = new Action<string, Java.Util.UUID, GattStatus>(OnCharacteristicWrite);

            // Initializes Bluetooth adapter.
            _bluetoothManager = (Android.Bluetooth.BluetoothManager)(CrossCurrentActivity.Current.Activity.GetSystemService(Context.BluetoothService));
            // Null here makes ApplicationResume return at once and ApplicationPause do nothing, so
            // no scanning or connecting happens.
            _bluetoothAdapter = _bluetoothManager.Adapter;
        }
        /// <summary>
        /// Runs on the UI thread for every scan hit. A known address without a live connection is
        /// connected; an unknown address is offered for pairing only while IsScanning is set and
        /// the signal is strong enough.
        /// </summary>
        private void OnDeviceFound(BluetoothDevice device, int Rssi)
        {
            // A device advertising this name starts a firmware upload unless an upload device is
            // already held; the call is not awaited and the lookup below still runs.
            if (device.Name == "Williwaw DFU" && _updateFirmware.Device == null)
            {
                UploadFirmware(device);
            }

            // Scanning goes on while the app is resumed, so the next scan result for a known fan
            // whose NativeObject was cleared reconnects it.
            var thisDevice = _fanDevices.Where(d => d.DeviceId == device.Address).FirstOrDefault();
            if (thisDevice != null)
            {
                if (thisDevice.NativeObject == null)
                {
                    // API level 23 added the overload that takes a transport, which forces an LE
                    // connection; older versions use the three-argument form.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        thisDevice.NativeObject = device.ConnectGatt(CrossCurrentActivity.Current.Activity, false, _gattCallaback, BluetoothTransports.Le);
                    }
                    else
                    {
                        thisDevice.NativeObject = device.ConnectGatt(CrossCurrentActivity.Current.Activity, false, _gattCallaback);
                    }
                }
            }
            else if (IsScanning && Rssi > -70)
            {
                // The threshold keeps far-away fans out of the pairing offer: an RSSI of -65
                // passes, while -70 or -80 is ignored. Clearing IsScanning makes sure only the
                // first qualifying device is offered.
                StopScan();

                _pairDevice = device;

                _ea.GetEvent<DeviceFoundEvent>().Publish(new DeviceFound
                {
                    DeviceId = device.Address,
                    Name = device.Name
                });
            }
        }

        /// <summary>
        /// The callback comes in on a Binder thread; posting to the UI thread keeps all access to
        /// the device list and pairing fields on one thread.
        /// </summary>
        private void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                OnDeviceFound(result.Device, result.Rssi);
            });
        }
        /// <summary>
        /// Each result in the batch is posted as its own UI-thread action, so they are handled one
        /// after another in list order.
        /// </summary>
        public void OnBatchScanResults(IList<ScanResult> results)
        {
            foreach (var res in results)
            {
                CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
                {
                    OnDeviceFound(res.Device, res.Rssi);
                });
            }
        }

        /// <summary>
        /// Handles connection changes for both pairing connections and known devices; Connecting
        /// and Disconnecting are ignored.
        /// </summary>
        private void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            var address = gatt.Device.Address;
            var name = gatt.Device.Name;
            // The handler is async, so its awaits let other UI-thread work, including other GATT
            // callbacks, run between the setup steps.
            CrossCurrentActivity.Current.Activity.RunOnUiThread(async () =>
            {
                var thisDevice = _fanDevices.Where(d => d.DeviceId == address).FirstOrDefault();
                switch (newState)
                {
                    case ProfileState.Connecting:
                        break;
                    case ProfileState.Connected:
                        // An unknown address is only accepted as the pending pairing connection;
                        // any other unknown connection is left as it is.
                        if (thisDevice == null)
                        {
                            if (_pairDevice != null)
                            {
                                // The FanDevice is added to the list before setup, because
                                // UpdateValue drops values for addresses not in the list and the
                                // setup reads feed the new device through it.
                                if (_pairGattDevice != null && _pairGattDevice == gatt)
                                {
                                    var newDevice = new FanDevice(address, name, OnOff.Off, OnOff.Off, OscillationSpeed.High, 0, 30, FanDeviceSpeed.Low, new List<TemperatureSensor>(), null, null, new List<AutomaticMode>(), TempMode.Fahrenheit, 1, DateTime.Now)
                                    {
                                        NativeObject = _pairGattDevice
                                    };

                                    _pairDevice = null;
                                    _pairGattDevice = null;
                                    _fanDevices.Add(newDevice);
                                    // The list is saved only after setup succeeds, so a failed
                                    // pairing never reaches preferences.
                                    var result = await SetupDeviceConnection(gatt);
                                    if (result)
                                    {
                                        // Completing the pairing task here lets PairDevice return
                                        // true while the firmware check waits 5 seconds in the
                                        // background, then runs on the UI thread.
                                        Preferences.Set("fanDevicesKey", JsonConvert.SerializeObject(_fanDevices));
                                        await SetConnectionState(newDevice, ConnectionState.Connected);

                                        _pairTask?.TrySetResult(true);

                                        _ = Task.Run(async () =>
                                        {
                                            await Task.Delay(TimeSpan.FromSeconds(5));
                                            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
                                            {
                                                VerifyUpdateFirmware(newDevice);
                                            });
                                        });
                                    }
                                    else
                                    {
                                        // On failure the half-created device is closed and removed
                                        // again, and PairDevice gets false right away instead of
                                        // waiting out its 10-second limit.
                                        gatt.Close();
                                        newDevice.NativeObject = null;
                                        _fanDevices.Remove(newDevice);
                                        // failed to complete device details - just return not found
                                        _pairTask?.TrySetResult(false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A known fan reconnecting goes through the same setup; unlike
                            // pairing, the firmware check runs right after the connection is
                            // marked Connected.
                            var result = await SetupDeviceConnection(gatt);
                            if (result)
                            {
                                await SetConnectionState(thisDevice, ConnectionState.Connected);
                                // do final verify
                                VerifyUpdateFirmware(thisDevice);
                            }
                            else
                            {
                                // Clearing NativeObject after closing lets the next scan result in
                                // OnDeviceFound start a new connection.
                                gatt.Close();
                                await SetConnectionState(thisDevice, ConnectionState.Disconnected);
                                thisDevice.NativeObject = null;
                            }
                        }
                        break;
                    case ProfileState.Disconnecting:
                        break;
                    // Closes the handle and clears it, so scanning reconnects the fan
                    // automatically when it shows up again.
                    case ProfileState.Disconnected:
                        if (thisDevice != null)
                        {
                            (thisDevice.NativeObject as BluetoothGatt)?.Close();
                            await SetConnectionState(thisDevice, ConnectionState.Disconnected);
                            thisDevice.NativeObject = null;
                        }
                        break;
                }
            });
        }
        /// <summary>
        /// Completes the discovery waiter for this address; a callback with no registered waiter is
        /// ignored.
        /// </summary>
        private void OnServiceDiscovered(string address, GattStatus status)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                if (!_discoverServices.ContainsKey(address))
                    return;

                if (status == GattStatus.Success)
                {
                    _discoverServices[address]?.TrySetResult(true);
                }
                else
                {
                    _discoverServices[address]?.TrySetResult(false);
                }
            });
        }
        /// <summary>
        /// Only resolves the waiter; the written value is not sent to UpdateValue, so the model
        /// changes only through later notifications or the callers' own updates.
        /// </summary>
        private void OnCharacteristicWrite(string address, Java.Util.UUID uuid, GattStatus status)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                if (_characteristicWrite.ContainsKey(address))
                {
                    // Any status other than Success resolves the waiter with false, and WriteValue
                    // returns that to its caller.
                    _characteristicWrite[address]?.TrySetResult(status == GattStatus.Success);
                }
            });
        }

        /// <summary>
        /// Completes whatever read is pending for the address, whichever characteristic it was,
        /// then runs successful values through UpdateValue so reads and notifications update the
        /// model the same way.
        /// </summary>
        private void OnCharacteristicRead(string address, Java.Util.UUID id, byte[] value, GattStatus status)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                if (_characteristicRead.ContainsKey(address))
                {
                    if (status == GattStatus.Success)
                    {
                        _characteristicRead[address]?.TrySetResult(true);
                    }
                    else
                    {
                        _characteristicRead[address]?.TrySetResult(false);
                    }
                }

                if (status == GattStatus.Success)
                {
                    UpdateValue(address, id, value);
                }
            });
        }
        /// <summary>
        /// Completes the descriptor waiter used by SetCharacteristicNotify and
        /// SetCharacteristicIndicate; callbacks for addresses with no waiter are ignored.
        /// </summary>
        public void OnDescriptorWrite(string address, GattStatus status)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                if (!_decriptorWrite.ContainsKey(address))
                    return;

                if (status == GattStatus.Success)
                {
                    _decriptorWrite[address]?.TrySetResult(true);
                }
                else
                {
                    _decriptorWrite[address]?.TrySetResult(false);
                }
            });
        }

        /// <summary>
        /// Pushed notification and indication values go straight to UpdateValue; there is no waiter
        /// for them.
        /// </summary>
        private void OnCharacteristicChanged(string address, Java.Util.UUID id, System.Byte[] value)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
            {
                UpdateValue(address, id, value);
            });
        }
        /// <summary>
        /// Turns on notifications in two steps: the local Android registration, then a write of the
        /// enable value to the peripheral's configuration descriptor. Returns true when there is no
        /// such descriptor and false when the write fails or takes more than 1 second.
        /// </summary>
        private async Task<bool> SetCharacteristicNotify(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            // The short pause separates the local registration from the descriptor write that
            // follows.
            gatt.SetCharacteristicNotification(characteristic, true);
            await Task.Delay(100);
            var descriptor = characteristic.GetDescriptor(CLIENT_CHARACTERISTIC_CONFIG);
            if (descriptor != null)
            {
                var task = new TaskCompletionSource<bool>();
                // Remove before Add so the Add cannot throw on a key that is already there; the
                // new waiter replaces any earlier descriptor waiter for this address.
                _decriptorWrite.Remove(gatt.Device.Address);
                _decriptorWrite.Add(gatt.Device.Address, task);
                descriptor?.SetValue(Android.Bluetooth.BluetoothGattDescriptor.EnableNotificationValue.ToArray<byte>());
                gatt.WriteDescriptor(descriptor);
                var t = task.Task;
                await Task.WhenAny(
                    t,
                    Task.Delay(1000));
                // After a timeout the task is still incomplete, so the result is false without
                // reading Result.
                return t.IsCompleted && t.Result;
            }
            return true;
        }
        /// <summary>
        /// Same steps as SetCharacteristicNotify, but writes the indication value; it is used for
        /// the buttonless update characteristic, whose reply completes _rebootDFU through
        /// UpdateValue.
        /// </summary>
        private async Task<bool> SetCharacteristicIndicate(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            gatt.SetCharacteristicNotification(characteristic, true);
            await Task.Delay(100);
            var descriptor = characteristic.GetDescriptor(CLIENT_CHARACTERISTIC_CONFIG);
            if (descriptor != null)
            {
                var task = new TaskCompletionSource<bool>();
                _decriptorWrite.Remove(gatt.Device.Address);
                _decriptorWrite.Add(gatt.Device.Address, task);
                descriptor?.SetValue(Android.Bluetooth.BluetoothGattDescriptor.EnableIndicationValue.ToArray<byte>());
                gatt.WriteDescriptor(descriptor);
                var t = task.Task;
                await Task.WhenAny(
                    t,
                    Task.Delay(1000));
                return t.IsCompleted && t.Result;
            }
            return true;
        }
        /// <summary>
        /// Sends a received value to the FanDevice parser for that characteristic. Each parser
        /// returns the names of the properties that changed, and an event is raised only when that
        /// list is non-empty. Unknown addresses and unknown UUIDs are dropped.
        /// </summary>
        private void UpdateValue(string address, Java.Util.UUID id, byte[] newValue)
        {
            var device = _fanDevices.Where(d => d.DeviceId == address).FirstOrDefault();
            if (device != null)
            {
                var modifiedProperties = new List<string>();
                if (id.Equals(FANCONTROL))
                {
                    modifiedProperties = device.SetStatus(newValue);
                }
                else if (id.Equals(FANSTATE))
                {
                    modifiedProperties = device.SetState(newValue);
                }
                else if (id.Equals(SENSORLIST))
                {
                    modifiedProperties = device.AddUpdateTemperatureSensor(newValue);
                }
                else if (id.Equals(SENSORS))
                {
                    modifiedProperties = device.UpdateDeviceSensors(newValue);
                }
                else if (id.Equals(DEVICENAME))
                {
                    // The name and firmware revision arrive as UTF-8 text, and a property is
                    // reported only when the decoded text differs from the stored one.
                    var newName = System.Text.Encoding.UTF8.GetString(newValue);
                    if (device.Name != newName)
                    {
                        device.Name = newName;
                        modifiedProperties.Add("Name");
                    }
                }
                else if (id.Equals(FIRMWAREREVISON))
                {
                    var newRevision = System.Text.Encoding.UTF8.GetString(newValue);
                    if (device.FirmwareRevision != newRevision)
                    {
                        device.FirmwareRevision = newRevision;
                        modifiedProperties.Add("FirmwareRevision");
                    }
                }
                else if (id.Equals(BUTTONLESSWITHOUTBONDS))
                {
                    // No property changes here; the value only tells the firmware check that the
                    // device replied to the reboot request.
                    _rebootDFU?.TrySetResult(true);
                }
                if (modifiedProperties != null && modifiedProperties.Count > 0)
                {
                    RaiseDeviceChanged(device, modifiedProperties);
                }
            }
        }

        /// <summary>
        /// Sets up a fresh connection in a fixed order: service discovery, required service and
        /// characteristic lookup, four reads that fill the model, an optional name read, then four
        /// notification subscriptions. Any step that fails or times out returns false, and
        /// exceptions are swallowed as a false result.
        /// </summary>
        private async Task<bool> SetupDeviceConnection(BluetoothGatt gatt)
        {
            try
            {
                // The discovery result is not checked itself; the lookups below decide, because a
                // missing service or characteristic returns false.
                var discoverServices = new TaskCompletionSource<bool>();
                _discoverServices.Remove(gatt.Device.Address);
                _discoverServices.Add(gatt.Device.Address, discoverServices);
                gatt.DiscoverServices();
                await Task.WhenAny(
                    discoverServices.Task,
                    Task.Delay(TIMEOUT_COMMAND));

                var williwawService = gatt.Services.Where(s => s.Uuid.Equals(WILLIWAWSERVICE)).FirstOrDefault();
                var deviceService = gatt.Services.Where(s => s.Uuid.Equals(DEVICESERVICE)).FirstOrDefault();
                var control = williwawService?.Characteristics.Where(c => c.Uuid.Equals(FANCONTROL)).FirstOrDefault();
                var state = williwawService?.Characteristics.Where(c => c.Uuid.Equals(FANSTATE)).FirstOrDefault();
                var sensors = williwawService?.Characteristics.Where(c => c.Uuid.Equals(SENSORS)).FirstOrDefault();
                var firmwareRevison = deviceService?.Characteristics.Where(c => c.Uuid.Equals(FIRMWAREREVISON)).FirstOrDefault();
                var sensorlist = williwawService?.Characteristics.Where(c => c.Uuid.Equals(SENSORLIST)).FirstOrDefault();

                // All seven must be present, including SENSORLIST, which is only subscribed and
                // never read here.
                if (williwawService == null ||
                    deviceService == null ||
                    control == null ||
                    state == null ||
                    sensors == null ||
                    firmwareRevison == null ||
                    sensorlist == null)
                {
                    return false;
                }

                // Reads run strictly one after another, each with a fresh waiter: Android GATT
                // allows only one outstanding operation per connection, and the waiter is keyed by
                // address alone.
                var characteristicRead = new TaskCompletionSource<bool>();
                _characteristicRead.Remove(gatt.Device.Address);
                _characteristicRead.Add(gatt.Device.Address, characteristicRead);
                gatt.ReadCharacteristic(control);
                await Task.WhenAny(characteristicRead.Task, Task.Delay(TIMEOUT_COMMAND));
                // IsCompletedSuccessfully is false on a timeout, so a read that never answers
                // counts as a failure just like an error status.
                if (!characteristicRead.Task.IsCompletedSuccessfully || !characteristicRead.Task.Result)
                {
                    return false;
                }
                characteristicRead = new TaskCompletionSource<bool>();
                _characteristicRead.Remove(gatt.Device.Address);
                _characteristicRead.Add(gatt.Device.Address, characteristicRead);
                gatt.ReadCharacteristic(state);
                await Task.WhenAny(characteristicRead.Task, Task.Delay(TIMEOUT_COMMAND));
                if (!characteristicRead.Task.IsCompletedSuccessfully || !characteristicRead.Task.Result)
                {
                    return false;
                }
                characteristicRead = new TaskCompletionSource<bool>();
                _characteristicRead.Remove(gatt.Device.Address);
                _characteristicRead.Add(gatt.Device.Address, characteristicRead);
                gatt.ReadCharacteristic(sensors);
                await Task.WhenAny(characteristicRead.Task, Task.Delay(TIMEOUT_COMMAND));
                if (!characteristicRead.Task.IsCompletedSuccessfully || !characteristicRead.Task.Result)
                {
                    return false;
                }

                characteristicRead = new TaskCompletionSource<bool>();
                _characteristicRead.Remove(gatt.Device.Address);
                _characteristicRead.Add(gatt.Device.Address, characteristicRead);
                gatt.ReadCharacteristic(firmwareRevison);
                await Task.WhenAny(characteristicRead.Task, Task.Delay(TIMEOUT_COMMAND));
                if (!characteristicRead.Task.IsCompletedSuccessfully || !characteristicRead.Task.Result)
                {
                    return false;
                }

                // read name of a known device when not pairing
                if (_pairTask == null)
                {
                    // The name read is optional: a missing characteristic or a failed read does
                    // not stop setup, and during pairing it is skipped entirely.
                    var name = williwawService?.Characteristics.Where(c => c.Uuid.Equals(DEVICENAME)).FirstOrDefault();
                    if (name != null)
                    {
                        characteristicRead = new TaskCompletionSource<bool>();
                        _characteristicRead.Remove(gatt.Device.Address);
                        _characteristicRead.Add(gatt.Device.Address, characteristicRead);
                        gatt.ReadCharacteristic(name);
                        await Task.WhenAny(characteristicRead.Task, Task.Delay(TIMEOUT_COMMAND));
                    }
                }

                // set ntoifications
                if (!await SetCharacteristicNotify(gatt, control))
                {
                    return false;
                }

                // Notifications are turned on one characteristic at a time, because each one waits
                // on the single descriptor waiter for this address.
                if (!await SetCharacteristicNotify(gatt, state))
                {
                    return false;
                }

                if (!await SetCharacteristicNotify(gatt, sensors))
                {
                    return false;
                }
                if (!await SetCharacteristicNotify(gatt, sensorlist))
                {
                    return false;
                }

                // Reaching here means every read succeeded and all four subscriptions were
                // acknowledged or had no descriptor.
                return true;
            }
            catch
            {
                // failed to set up
            }
            return false;
        }

        /// <summary>
        /// Raises a ConnectionState change only when the state really changes, so repeated
        /// disconnect events do not publish duplicates; the Task wrapper always holds true.
        /// </summary>
        private Task<bool> SetConnectionState(FanDevice device, ConnectionState newConnectionState)
        {
            if (newConnectionState != device.ConnectionState)
            {
                device.SetConnectionState(newConnectionState);
                RaiseDeviceChanged(device, new List<string> { "ConnectionState" });
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Stops the scan and drops every live connection, so nothing stays connected in the
        /// background; resuming starts the scan again, and scan hits reconnect the fans.
        /// </summary>
        public void ApplicationPause()
        {
            if (_bluetoothAdapter != null && _bluetoothAdapter.IsEnabled)
            {
                _bluetoothAdapter.BluetoothLeScanner.StopScan(_scannerCallback);
                // Only devices with a handle are touched, so NativeObject being non-null is what
                // counts as connected for this loop.
                foreach (var device in _fanDevices.Where(d => d.NativeObject != null))
                {
                    (device.NativeObject as BluetoothGatt).Close();
                    _ = SetConnectionState(device, ConnectionState.Disconnected);
                    device.NativeObject = null;
                }
            }
        }
        /// <summary>
        /// Requires Bluetooth to be on and location permission to be granted, then starts the
        /// filtered scan that drives discovery and reconnection. Any exception is swallowed, so a
        /// failure leaves scanning off without notice.
        /// </summary>
        public async void ApplicationResume()
        {
            if (_bluetoothAdapter == null)
                return;

            // When Bluetooth is off, the method only asks the system to enable it and returns;
            // scanning starts on a later resume.
            if (_bluetoothAdapter.State != Android.Bluetooth.State.On)
            {
                Intent enableBtIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                CrossCurrentActivity.Current.Activity.StartActivity(enableBtIntent);
                return;
            }

            try
            {
                // Location permission is needed for BLE scan results on the Android versions this
                // targets; the rationale query's answer is not used.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });

                    // If the request result has no entry for Location, the earlier status is kept
                    // and the checks below use it.
                    if (results.ContainsKey(Permission.Location))
                        status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    // Only advertisements carrying either the fan service or the update service
                    // UUID reach the callback, which covers normal fans and fans in update mode.
                    var filterName = new ScanFilter.Builder().SetServiceUuid(new ParcelUuid(WILLIWAWSERVICE)).Build();
                    var filterDFU = new ScanFilter.Builder().SetServiceUuid(new ParcelUuid(DFUSERVICE)).Build();
                    var settings = new ScanSettings.Builder().SetScanMode(Android.Bluetooth.LE.ScanMode.Balanced).Build();
                    // Stopping first keeps the same callback object from being registered twice
                    // when resume runs again while a scan is already active.
                    _bluetoothAdapter.BluetoothLeScanner.StopScan(_scannerCallback);
                    _bluetoothAdapter.BluetoothLeScanner.StartScan(new List<ScanFilter>() { filterName, filterDFU }, settings, _scannerCallback);
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Unknown status is treated as undecided and shows no alert; any other
                    // non-granted status tells the user that location was denied.
                    await _dialogService.DisplayAlertAsync(Properties.Resources.ErrorMsgBoxTitle, Properties.Resources.MessageLocationDenied, Properties.Resources.CancelBtn);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Turns off one automatic mode by writing a changed copy of the cached status bytes.
        /// Returns true without writing when the mode is not active, and removes the mode locally
        /// only after the write succeeds.
        /// </summary>
        public async Task<bool> ClearAutomaticMode(string deviceId, DeviceMode mode)
        {
            var device = _fanDevices.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            var existingMode = device?.ActiveModes.Where(m => m.Mode == mode).FirstOrDefault();
            if (existingMode == null)
                return true;

            // The cached status is cloned, so it stays unchanged when the write fails and is only
            // updated when the fan reports back.
            var newStatus = (byte[])device.Status.Clone();
            // Each mode owns fixed positions in the status block: the scheduled start minutes are
            // in bytes 15 and 16, the stop minutes in 17 and 18, and both temperature modes use
            // bytes 0, 12 and 13.
            switch (mode)
            {
                case DeviceMode.ScheduledStart:
                    newStatus[15] = 0;
                    newStatus[16] = 0;
                    break;
                case DeviceMode.ScheduledStop:
                    newStatus[17] = 0;
                    newStatus[18] = 0;
                    break;
                case DeviceMode.TemperatureDifferential:
                case DeviceMode.Thermostat:
                    newStatus[0] = 0;
                    newStatus[12] = 0;
                    newStatus[13] = 19; // temperature humidity default
                    break;
            }

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, FANCONTROL, newStatus);
            if (!result)
            {
                return false;
            }

            // The local list changes only after the fan confirms the write, so a failed write
            // leaves the mode shown as active.
            device.ActiveModes.Remove(existingMode);
            RaiseDeviceChanged(device, new List<string> { "ActiveModes" });
            return true;
        }

        /// <summary>
        /// Forgets a fan locally: closes any live connection, removes it and saves the rest. When
        /// the last device is removed, the saved key is deleted instead of writing an empty list.
        /// </summary>
        public async Task<bool> ForgetDevice(string deviceId)
        {
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
                return false;

            // disconnect if currently connected
            if (device.NativeObject != null)
            {
                (device.NativeObject as BluetoothGatt).Close();
                await SetConnectionState(device, ConnectionState.Disconnected);
                device.NativeObject = null;
            }

            _fanDevices.Remove(device);
            // With devices left, the smaller list is saved; otherwise the preference is removed,
            // so the constructor starts with an empty list.
            if (_fanDevices.Count > 0)
            {
                Preferences.Set("fanDevicesKey", JsonConvert.SerializeObject(_fanDevices));
            }
            else
            {
                NotifyWatchExtension("");

                Preferences.Remove("fanDevicesKey");
            }

            return true;
        }

        /// <summary>
        /// Returns null for an unknown id; unlike the setters it does no connection check.
        /// </summary>
        public FanDevice GetDevice(string deviceId)
        {
            return _fanDevices.FirstOrDefault(d => d.DeviceId == deviceId);
        }
        /// <summary>
        /// Completes pairing for the device last offered by OnDeviceFound. It connects and then
        /// waits up to 10 seconds for OnConnectionStateChange to finish setup and resolve
        /// _pairTask.
        /// </summary>
        public async Task<bool> PairDevice(string deviceId)
        {
            if (_pairDevice == null)
            {
                return false;
            }
            // Only the address offered by the last DeviceFoundEvent can be paired; any other id
            // returns false.
            if (_pairDevice.Address != deviceId)
            {
                return false;
            }

            // An address that is already known counts as paired and returns true without
            // connecting.
            var existingDevice = _fanDevices.Where(f => f.DeviceId == _pairDevice.Address).FirstOrDefault() != null;
            if (existingDevice)
            {
                return true;
            }

            // _pairTask must be set before connecting, because the connection callback resolves it
            // and SetupDeviceConnection checks it to skip the name read.
            _pairTask = new TaskCompletionSource<bool>();
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                _pairGattDevice = _pairDevice.ConnectGatt(CrossCurrentActivity.Current.Activity, false, _gattCallaback, BluetoothTransports.Le);
            }
            else
            {
                _pairGattDevice = _pairDevice.ConnectGatt(CrossCurrentActivity.Current.Activity, false, _gattCallaback);
            }

            // The wait ends on whichever comes first, setup finishing or the 10-second limit; a
            // timeout leaves the task incomplete, and the check below treats that as failure.
            await Task.WhenAny(_pairTask.Task, Task.Delay(TimeSpan.FromSeconds(10)));

            if (_pairTask != null && _pairTask.Task.IsCompleted && _pairTask.Task.Result)
            {
                _pairTask = null;
                return true;
            }
            // On failure or timeout the pairing connection is closed; _pairDevice is kept, so the
            // same device can be tried again.
            _pairTask = null;
            _pairGattDevice?.Close();
            _pairGattDevice = null;
            return false;
        }
        /// <summary>
        /// Clears both sensor slots on the fan by writing 16 zero bytes to the sensors
        /// characteristic, the layout SetSensor fills with two addresses, then clears them locally
        /// once the write succeeds.
        /// </summary>
        public async Task<bool> RemoveSensors(string deviceId)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            var value = new byte[16];

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, SENSORS, value);
            if (!result)
            {
                return false;
            }

            device.RemoveSensors();
            RaiseDeviceChanged(device, new List<string> { "TempSensorA", "TempSensorB" });
            return true;
        }
        /// <summary>
        /// Turns on or updates one automatic mode by writing a changed status copy to the fan. The
        /// thermostat and differential modes exclude each other, so the other one is cleared first.
        /// After a successful write, the mode is added to or updated in ActiveModes.
        /// </summary>
        public async Task<bool> SetOrUpdateAutomaticMode(string deviceId, AutomaticMode mode)
        {
            if (mode == null)
                return false;

            var device = _fanDevices.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            // The result of clearing the other mode is ignored; the new mode is written either
            // way.
            if (mode.Mode == DeviceMode.TemperatureDifferential)
            {
                await ClearAutomaticMode(deviceId, DeviceMode.Thermostat);
            }
            else if (mode.Mode == DeviceMode.Thermostat)
            {
                await ClearAutomaticMode(deviceId, DeviceMode.TemperatureDifferential);
            }

            // Cloned after the clear above, whose write does not change device.Status, so the copy
            // still holds the status from before the clear.
            var newStatus = (byte[])device.Status.Clone();

            switch (mode.Mode)
            {
                // TargetValue holds DateTime ticks, and only its hour and minute count. The fan
                // gets the number of minutes until the next time that clock time comes round, so a
                // time that has passed today, or the current minute, moves to tomorrow.
                case DeviceMode.ScheduledStart:
                    var targetValue = new DateTime((long)mode.TargetValue);
                    var targetHour = targetValue.Hour;
                    var targetMinute = targetValue.Minute;
                    var now = DateTime.Now;
                    var targetMinutes = 0;
                    // Example: at 14:30:20 with a target of 09:15, the next start is tomorrow at
                    // 09:15, 18 h 44 min 40 s away, and truncation gives 1124 minutes.
                    if (now.Hour > targetHour)
                    {
                        var next = new DateTime(now.Year, now.Month, now.Day, targetHour, targetMinute, 0);
                        next = next.AddDays(1);
                        targetMinutes = (int)(next - now).TotalMinutes;
                    }
                    else if (now.Hour == targetHour)
                    {
                        if (now.Minute == targetMinute)
                        {
                            var next = new DateTime(now.Year, now.Month, now.Day, targetHour, targetMinute, 0);
                            next = next.AddDays(1);
                            targetMinutes = (int)(next - now).TotalMinutes;
                        }
                        else if (now.Minute > targetMinute)
                        {
                            var next = new DateTime(now.Year, now.Month, now.Day, targetHour, targetMinute, 0);
                            next = next.AddDays(1);
                            targetMinutes = (int)(next - now).TotalMinutes;
                        }
                        else 
                        {
                            // A target later in the current hour stays today; at 14:30:20 with a
                            // target of 14:45, the result is 14 minutes.
                            var next = new DateTime(now.Year, now.Month, now.Day, targetHour, targetMinute, 0);
                            targetMinutes = (int)(next - now).TotalMinutes;
                        }
                    }
                    else
                    {
                        var next = new DateTime(now.Year, now.Month, now.Day, targetHour, targetMinute, 0);
                        targetMinutes = (int)(next - now).TotalMinutes;
                    }
                    // Truncation can give 0 when the target is less than a minute away, for
                    // example 14:31 from 14:30:59; the minimum of 1 keeps the countdown from being
                    // zero.
                    targetMinutes = Math.Max(1, targetMinutes);

                    newStatus[0] = 0;
                    newStatus[1] = (byte)(int)mode.CurrentValue;
                    // The minutes are stored low byte first: 1124 is 0x0464, so byte 15 gets 0x64
                    // and byte 16 gets 0x04. A day has at most 1440 minutes, so two bytes are
                    // enough.
                    newStatus[15] = ((byte)targetMinutes);
                    newStatus[16] = ((byte)((targetMinutes & 0xFF00) >> 8));
                    break;

                case DeviceMode.ScheduledStop:
                    // Here TargetValue holds a duration in ticks, not a time of day: 300 minutes
                    // is 0x012C, so byte 17 gets 0x2C and byte 18 gets 0x01.
                    var targetSchedule = TimeSpan.FromTicks((long)mode.TargetValue);
                    var deviceMinutes = (int)targetSchedule.TotalMinutes;
                    // Byte 1 in the scheduled start case above gets CurrentValue, the same
                    // position SetSpeed fills with the fan speed.
                    newStatus[17] = ((byte)deviceMinutes);
                    newStatus[18] = ((byte)((deviceMinutes & 0xFF00) >> 8));

                    break;

                case DeviceMode.TemperatureDifferential:
                    // The differential mode takes its target from the device's stored TargetDelta,
                    // kept by SetTargetDelta, and not from the mode object.
                    newStatus[0] = 1;
                    newStatus[12] = 2;
                    newStatus[13] = (byte)device.TargetDelta;
                    break;

                // The thermostat writes its own TargetValue, cast to one byte, into byte 13;
                // values above 255 keep only the low byte.
                case DeviceMode.Thermostat:
                    newStatus[0] = 1;
                    newStatus[12] = 1;
                    newStatus[13] = (byte)mode.TargetValue;
                    break;
            }

            // Turn fan on if scheduling
            if (mode.Mode == DeviceMode.ScheduledStop)
            {
                // Only applied when no scheduled start is active and the fan is off; byte 0 then
                // gets the numeric value of OnOff.On.
                var scheduledStart = device.ActiveModes.Where(d => d.Mode == DeviceMode.ScheduledStart).FirstOrDefault();
                if (scheduledStart == null)
                {
                    if (device.Power == OnOff.Off)
                    {
                        newStatus[0] = (byte)OnOff.On;
                    }
                }
            }

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, FANCONTROL, newStatus);
            if (!result)
            {
                return false;
            }

            // An existing mode of the same kind is updated in place, so ActiveModes holds at most
            // one entry per DeviceMode when all additions go through here.
            var existingMode = device?.ActiveModes.Where(m => m.Mode == mode.Mode).FirstOrDefault();
            if (existingMode != null)
            {
                existingMode.TargetValue = mode.TargetValue;
                // For a scheduled stop, CurrentValue records when the countdown was set, as the
                // current time in ticks.
                existingMode.CurrentValue = mode.Mode == DeviceMode.ScheduledStop ? DateTime.Now.Ticks : mode.CurrentValue;
                existingMode.IsActive = mode.IsActive;
            }
            else
            {
                if (mode.Mode == DeviceMode.ScheduledStop)
                    mode.CurrentValue = DateTime.Now.Ticks;
                device.ActiveModes.Add(mode);
            }
            RaiseDeviceChanged(device, new List<string> { "ActiveModes" });

            return true;
        }


        /// <summary>
        /// Renames the fan on the device and then locally. Empty or whitespace names are refused,
        /// and names are cut to their first 20 UTF-16 characters before UTF-8 encoding.
        /// </summary>
        public async Task<bool> SetDeviceName(string deviceId, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
                return false;

            if (name.Length > 20)
            {
                name = name.Substring(0, 20);
            }

            // new device is not yet in list so don't check status
            var activeDevice = device.NativeObject as BluetoothGatt;
            // Only a live GATT handle is needed, not the Connected state or a status block.
            if (activeDevice == null)
                return false;

            var bytes = Encoding.UTF8.GetBytes(name);

            var result = await WriteValue(activeDevice, WILLIWAWSERVICE, DEVICENAME, bytes);
            if (!result)
            {
                return false;
            }

            // The local name changes only after the write is confirmed, and the change is then
            // saved through RaiseDeviceChanged.
            device.Name = name;
            RaiseDeviceChanged(device, new List<string> { "Name" });
            NotifyWatchExtension(deviceId);
            return true;
        }
        /// <summary>
        /// Writes the new oscillation speed into byte 3 of a status copy. The local model is not
        /// changed here; only a change event is raised.
        /// </summary>
        public async Task<bool> SetOscillationSpeed(string deviceId, OscillationSpeed oscillationSpeed)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            var bytes = (byte[])device.Status.Clone();
            bytes[3] = (byte)oscillationSpeed;

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, FANCONTROL, bytes);
            if (!result)
            {
                return false;
            }

            RaiseDeviceChanged(device, new List<string> { "OscillationSpeed" });
            return true;
        }
        /// <summary>
        /// Sends a one-byte command on COMMAND instead of changing the status block. When
        /// setToMiddle is requested while oscillation is on, a zero byte is sent; otherwise byte 3
        /// is sent.
        /// </summary>
        public async Task<bool> SetOscillationState(string deviceId, OnOff newState, bool setToMiddle)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            if (setToMiddle && device.Oscillation == OnOff.On)
            {
                // middle performs one oscillation then stops in middle, but this fans implementation just toggles, so we have to turn off
                var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, COMMAND, new byte[1]);
                if (!result)
                {
                    return false;
                }
            }
            else
            {
                var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, COMMAND, new byte[] { 3 });
                if (!result)
                {
                    return false;
                }
            }

            RaiseDeviceChanged(device, new List<string> { "Oscillation" });
            return true;
        }
        /// <summary>
        /// Sends a single command byte; unlike most setters it does not need a cached status block,
        /// only a connected device with a handle.
        /// </summary>
        public async Task<bool> SetPowerState(string deviceId, OnOff newState)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.NativeObject == null)
                return false;

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, COMMAND, new byte[] { 2 });
            if (!result)
            {
                return false;
            }
            RaiseDeviceChanged(device, new List<string> { "Power" });
            return true;
        }
        /// <summary>
        /// Picks the sensor for slot A (index 0) or slot B (any other index), then writes both
        /// slots as one 16-byte block so the untouched slot keeps its address.
        /// </summary>
        public async Task<bool> SetSensor(string deviceId, int sensorIndex, TemperatureSensor selectedTemperatureSensor)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            // Matches by name in the device's known sensors; First throws
            // InvalidOperationException if no sensor has that name.
            var sensor = device.TempSensors.First(s => s.Name == selectedTemperatureSensor.Name);
            string prop;
            if (sensorIndex == 0)
            {
                device.TempSensorA = sensor;
                prop = "TempSensorA";
            }
            else
            {
                device.TempSensorB = sensor;
                prop = "TempSensorB";
            }

            // Layout: slot A's 6-byte address goes in bytes 0 to 5, slot B's in bytes 8 to 13, and
            // everything else stays zero; an empty slot stays all zero.
            var bytes = new byte[16];
            if (device.TempSensorA != null)
            {
                System.Buffer.BlockCopy(device.TempSensorA.Address, 0, bytes, 0, 6);
            }
            if (device.TempSensorB != null)
            {
                System.Buffer.BlockCopy(device.TempSensorB.Address, 0, bytes, 8, 6);
            }

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, SENSORS, bytes);
            if (!result)
            {
                return false;
            }

            RaiseDeviceChanged(device, new List<string> { prop });
            return true;
        }
        /// <summary>
        /// Writes the speed value into byte 1 of a status copy, and updates the local Speed only
        /// after the write is confirmed.
        /// </summary>
        public async Task<bool> SetSpeed(string deviceId, FanDeviceSpeed speed)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            var bytes = (byte[])device.Status.Clone();
            bytes[1] = (byte)speed.Value;

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, FANCONTROL, bytes);
            if (!result)
            {
                return false;
            }

            device.Speed.Value = (byte)speed.Value;
            RaiseDeviceChanged(device, new List<string> { "Speed" });
            return true;
        }
        /// <summary>
        /// Always stores the delta locally. It writes to the fan only while status byte 12 is 2,
        /// the value SetOrUpdateAutomaticMode writes for the differential mode; otherwise the
        /// stored value is used the next time that mode is turned on.
        /// </summary>
        public async Task<bool> SetTargetDelta(string deviceId, int targetDelta)
        {
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            if (device.Status[12] == 2)
            {
                var bytes = (byte[])device.Status.Clone();
                bytes[13] = (byte)targetDelta;

                var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, FANCONTROL, bytes);
                if (!result)
                {
                    return false;
                }
            }

            device.TargetDelta = targetDelta;
            RaiseDeviceChanged(device, new List<string> { "TargetDelta" });
            return true;
        }

        /// <summary>
        /// Only a local setting: nothing is written to the fan, and the unit is saved through
        /// RaiseDeviceChanged.
        /// </summary>
        public Task<bool> SetTempUnit(string deviceId, TempMode newUnit)
        {
            var device = Devices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null)
                return Task.FromResult(false);

            device.TempMode = newUnit;

            RaiseDeviceChanged(device, new List<string> { "TempMode" });
            NotifyWatchExtension(deviceId);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only sets the flag that lets OnDeviceFound offer unknown fans; the Bluetooth scan itself
        /// is not touched.
        /// </summary>
        public async void StartScan()
        {
            IsScanning = true;
        }
        /// <summary>
        /// Also cleared by OnDeviceFound as soon as one device is offered.
        /// </summary>
        public void StopScan()
        {
            IsScanning = false;
        }
        /// <summary>
        /// Sends a single command byte and reports both sensor slots as changed; new readings
        /// arrive later through sensor notifications.
        /// </summary>
        public async Task<bool> CalibrateSensors(string deviceId)
        {
            var device = _fanDevices?.Where(d => d.DeviceId == deviceId).FirstOrDefault();
            if (device == null || device.ConnectionState != ConnectionState.Connected || device.Status == null || device.NativeObject == null)
                return false;

            var result = await WriteValue(device.NativeObject as BluetoothGatt, WILLIWAWSERVICE, COMMAND, new byte[] { 4 });
            if (!result)
            {
                return false;
            }
            RaiseDeviceChanged(device, new List<string> { "TempSensorA", "TempSensorB" });
            return true;
        }
        /// <summary>
        /// Has no body here, so the calls from ForgetDevice, SetDeviceName and SetTempUnit have no
        /// effect on this platform.
        /// </summary>
        public void NotifyWatchExtension(string deviceId)
        {
        }

        /// <summary>
        /// Publishes the change at once and saves the whole device list in the background. The save
        /// may finish after subscribers have already reacted.
        /// </summary>
        private void RaiseDeviceChanged(FanDevice device, IList<string> properties)
        {
            // The save task waits on the semaphore, so saves run one at a time in the order they
            // get in; the list itself is serialized on the UI thread, where the list is changed.
            Task.Run(async () =>
            {
                await semaphoreSlim.WaitAsync();
                var devices = new TaskCompletionSource<string>();
                CrossCurrentActivity.Current.Activity.RunOnUiThread(() => devices.SetResult(JsonConvert.SerializeObject(_fanDevices)));
                Preferences.Set("fanDevicesKey", await devices.Task);
                semaphoreSlim.Release();
            });
            _ea.GetEvent<DeviceChangedEvent>().Publish(new DeviceEventArgs(device.DeviceId, properties));
        }
        /// <summary>
        /// Writes one characteristic and waits up to 5 seconds for the write callback. Returns
        /// false when the characteristic is missing, when Android refuses to start the write, or
        /// when the callback reports failure or never comes.
        /// </summary>
        public async Task<bool> WriteValue(BluetoothGatt peripheral, Java.Util.UUID service, Java.Util.UUID characteristic, byte[] value)
        {
            // Services is filled by discovery, so this only finds characteristics on a connection
            // that went through SetupDeviceConnection.
            var c = peripheral.Services?.Where(s => s.Uuid.Equals(service)).FirstOrDefault()?.Characteristics?.Where(ch => ch.Uuid.Equals(characteristic)).FirstOrDefault();
            if (c == null)
                return false;

            c.SetValue(value);
            if (!peripheral.WriteCharacteristic(c))
                return false;

            // The waiter is keyed by address only, so a second write to the same device replaces
            // this entry, and this call can then only end by timeout.
            var characteristicWrite = new TaskCompletionSource<bool>();
            _characteristicWrite.Remove(peripheral.Device.Address);
            _characteristicWrite.Add(peripheral.Device.Address, characteristicWrite);
            await Task.WhenAny(characteristicWrite.Task, Task.Delay(TIMEOUT_COMMAND));
            return characteristicWrite.Task.IsCompleted && characteristicWrite.Task.Result;
        }

        /// <summary>
        /// Returns true when the device already reports the packaged firmware revision. Otherwise,
        /// if the device has the buttonless update characteristic, asks the user and sends the
        /// reboot-into-update request, returning true only when the device replies within 8
        /// seconds.
        /// </summary>
        public async Task<bool> VerifyUpdateFirmware(FanDevice fan)
        {
            // A plain string comparison, so any other revision text, including an empty one,
            // counts as out of date.
            if (fan.FirmwareRevision == FanDevice.FirmwarePackage)
                return true;

            var device = fan.NativeObject as BluetoothGatt;
            // update firmware!
            var service = device?.Services.Where(s => s.Uuid.Equals(DFUSERVICE)).FirstOrDefault();
            var button = service?.Characteristics.Where(c => c.Uuid.Equals(BUTTONLESSWITHOUTBONDS)).FirstOrDefault();
            if (button == null)
                return false;

            // Returns false when an upload or another prompt is already running, so the same fan
            // is not asked twice at once.
            if (_isUploading)
                return false;

            _isUploading = true;
            bool retValue = false;
            // The device name shown comes from the Android device object, not from the name stored
            // in the model.
            var shouldUpdate = await _dialogService.DisplayAlertAsync(Properties.Resources.FirmwareUpdateTitle, string.Format(Properties.Resources.FirmwareUpdateDetails, device.Device.Name, FanDevice.FirmwarePackage), Properties.Resources.FirmwareUpdateButton, Properties.Resources.CancelBtn);
            if (shouldUpdate)
            {
                using (var progressDialog = UserDialogs.Instance.Loading(Properties.Resources.ProgressRestartDFU))
                {
                    // Indications must be on before the write, because the device's reply comes
                    // back as an indication that UpdateValue turns into the _rebootDFU result; the
                    // subscription's own result is not checked.
                    var indicated = await SetCharacteristicIndicate(device, button);
                    // Created after the subscription and before the write, so only a reply to this
                    // write can complete it.
                    _rebootDFU = new TaskCompletionSource<bool>();
                    var rebootMessage = new byte[] { 0x01 };
                    button.SetValue(rebootMessage);
                    device.WriteCharacteristic(button);
                    await Task.WhenAny(
                        _rebootDFU.Task,
                        Task.Delay(TimeSpan.FromSeconds(8)));

                    if (_rebootDFU.Task.IsCompleted && _rebootDFU.Task.Result)
                    {
                        retValue = true;
                    }
                }
            }
            _isUploading = false;
            return retValue;
        }

        /// <summary>
        /// Uploads the packaged firmware to a device found in update mode while a progress dialog
        /// is shown. Errors show an alert, and the upload device is always closed and cleared
        /// afterwards.
        /// </summary>
        async Task UploadFirmware(BluetoothDevice device)
        {
            if (_isUploading)
                return;
            _isUploading = true;

            // The dialog is kept in a field because OnFirmwareProgressChanged updates it from a
            // separate callback.
            using (_dialog = UserDialogs.Instance.Progress(Properties.Resources.ProgressFirmwareUpdate))
            {

                _dialog.Title = string.Format("{0}", Properties.Resources.ProgressFirmwareUpdate);
                // Subscribed only for this upload and removed again after the finally block, so
                // progress events from later uploads do not stack up handlers.
                _updateFirmware.OnFirmwareProgressChanged += OnFirmwareProgressChanged;
                try
                {
                    // The upload runs only if Connect reports success; a false result ends quietly
                    // without an alert.
                    var connected = await _updateFirmware.Connect(device);
                    if (connected)
                    {
                        await _updateFirmware.UploadFirmware();
                    }
                }
                catch
                {
                    await _dialogService.DisplayAlertAsync(Properties.Resources.ErrorMsgBoxTitle, Properties.Resources.FirmwareUpdateFailed, Properties.Resources.OKBtn);
                }
                finally
                {
                    // Clearing Device after closing lets OnDeviceFound start a new upload the next
                    // time an update-mode device is seen.
                    if (_updateFirmware.Device != null)
                    {
                        _updateFirmware.Device.Close();
                        // The 2-second pause after closing keeps Device set a little longer, so
                        // scan results arriving meanwhile do not start a second upload.
                        await Task.Delay(TimeSpan.FromSeconds(2));
                        _updateFirmware.Device = null;
                    }
                }
                _updateFirmware.OnFirmwareProgressChanged -= OnFirmwareProgressChanged;
            }

            _isUploading = false;
        }
        /// <summary>
        /// Receives progress as a fraction, for example 0.456 shown as 46 percent after rounding,
        /// and posts the update to the main thread because the dialog belongs to the UI.
        /// </summary>
        private void OnFirmwareProgressChanged(float percentage, TimeSpan timeElapsed)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // The title branch only applies on iOS, where the percentage is also written into
                // the dialog title.
                _dialog.PercentComplete = (int)Math.Round(percentage * 100f);
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    _dialog.Title = string.Format("{0} {1}%", Properties.Resources.ProgressFirmwareUpdate, _dialog.PercentComplete);
                }
            });
        }
    }
}
