// Stand-in for Mono.Android (Android.Bluetooth): BLE central over the in-process SimulatedAir; no classic Bluetooth, bonding, caching or real radio timing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth.LE;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth {
    public enum State { Off = 10, On = 12 }
    public enum GattStatus { Success = 0, ReadNotPermitted = 2, WriteNotPermitted = 3 }
    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }
    public enum BluetoothTransports { Auto = 0, Le = 2 }

    internal interface ISimulatedPeripheral {
        string Address { get; }
        string Name { get; }
        int Rssi { get; }
        bool Advertising { get; }
        IReadOnlyList<UUID> AdvertisedServiceUuids { get; }
        IReadOnlyDictionary<UUID, IReadOnlyList<UUID>> Services { get; }
        void OnConnected();
        void OnDisconnected();
        byte[] Read(UUID service, UUID characteristic);
        void Write(UUID service, UUID characteristic, byte[] value);
        event Action<UUID, UUID, byte[]> Notified;
        event Action Dropped;
    }

    internal static class SimulatedAir {
        static readonly List<BluetoothGatt> open = new List<BluetoothGatt>();
        public static List<ISimulatedPeripheral> Peripherals { get; } = new List<ISimulatedPeripheral>();
        public static bool RadioOn { get; private set; } = true;
        internal static BluetoothAdapter Adapter { get; private set; } = new BluetoothAdapter();

        public static void Reset() {
            foreach (var g in OpenGatts()) g.Close();
            Adapter.Scanner.StopAll();
            Adapter = new BluetoothAdapter();
            RadioOn = true;
            lock (Peripherals) { Peripherals.Clear(); Peripherals.AddRange(FanSimulator.CreateFromEnvironment()); }
        }

        public static void SetRadio(bool on) {
            if (on == RadioOn) return;
            RadioOn = on;
            if (!on) {
                Adapter.Scanner.StopAll();
                foreach (var g in OpenGatts()) g.RadioOff();
            }
            // In this stub the radio jumps straight between off and on, and one broadcast carries
            // only the new state. Android also passes through the turning-on or turning-off states
            // and adds the previous state as an extra.
            Context.Broadcast(new Intent(BluetoothAdapter.ActionStateChanged).PutExtra(BluetoothAdapter.ExtraState, (int)(on ? State.On : State.Off)));
        }

        public static void Add(ISimulatedPeripheral p) { lock (Peripherals) Peripherals.Add(p); }

        internal static ISimulatedPeripheral[] InRange() { lock (Peripherals) return Peripherals.ToArray(); }
        internal static void Track(BluetoothGatt g, bool isOpen) { lock (open) if (isOpen) open.Add(g); else open.Remove(g); }
        static BluetoothGatt[] OpenGatts() { lock (open) return open.ToArray(); }
    }

    public sealed class BluetoothManager : Java.Lang.Object {
        internal BluetoothManager() { }
        public BluetoothAdapter Adapter => SimulatedAir.Adapter;
    }

    public sealed class BluetoothAdapter : Java.Lang.Object {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        internal readonly BluetoothLeScanner Scanner = new BluetoothLeScanner();
        internal BluetoothAdapter() { }

        public bool IsEnabled => SimulatedAir.RadioOn;
        public State State => IsEnabled ? State.On : State.Off;
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? Scanner : null;
    }

    public sealed class BluetoothDevice : Java.Lang.Object {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        internal readonly ISimulatedPeripheral Peripheral;
        internal BluetoothDevice(ISimulatedPeripheral peripheral) { Peripheral = peripheral; }

        public string Name => Peripheral.Name;
        public string Address => Peripheral.Address;

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) =>
            ConnectGatt(context, autoConnect, callback, BluetoothTransports.Auto);

        /// <summary>
        /// The transport argument is ignored in this stub; on Android it selects the link type for
        /// dual-mode devices.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport) {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect(autoConnect);
            return gatt;
        }

        // Bonding is not simulated: nothing is pending confirmation.
        public bool SetPairingConfirmation(bool confirm) => false;
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status) { }
    }

    public sealed class BluetoothGattService : Java.Lang.Object {
        internal BluetoothGattService(UUID uuid, IEnumerable<UUID> characteristics) {
            Uuid = uuid;
            Characteristics = characteristics.Select(c => new BluetoothGattCharacteristic(this, c)).ToList();
        }
        public UUID Uuid { get; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; }
    }

    public sealed class BluetoothGattCharacteristic : Java.Lang.Object {
        byte[] value;
        internal BluetoothGattCharacteristic(BluetoothGattService service, UUID uuid) {
            Service = service;
            Uuid = uuid;
            // In this stub every characteristic gets exactly one client configuration descriptor,
            // whether or not it can notify. On Android the descriptors are the ones the peripheral
            // declares.
            Descriptors = new[] { new BluetoothGattDescriptor(this, BluetoothGattDescriptor.ClientConfiguration) };
        }
        public UUID Uuid { get; }
        internal BluetoothGattService Service { get; }
        internal IList<BluetoothGattDescriptor> Descriptors { get; }
        public byte[] GetValue() => value;
        public bool SetValue(byte[] value) { this.value = value; return true; }
        public BluetoothGattDescriptor GetDescriptor(UUID uuid) => Descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
    }

    public sealed class BluetoothGattDescriptor : Java.Lang.Object {
        internal static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
        public static IList<byte> EnableNotificationValue => new byte[] { 1, 0 };
        public static IList<byte> EnableIndicationValue => new byte[] { 2, 0 };
        internal BluetoothGattDescriptor(BluetoothGattCharacteristic characteristic, UUID uuid) { Characteristic = characteristic; Uuid = uuid; }
        internal UUID Uuid { get; }
        internal BluetoothGattCharacteristic Characteristic { get; }
        internal byte[] Value { get; private set; }
        public bool SetValue(byte[] value) { Value = value; return true; }
    }

    // One GATT client connection. Operations queue and run one at a time; callbacks arrive serialized on a pool thread.
    public sealed class BluetoothGatt : Java.Lang.Object {
        const GattStatus GattError = (GattStatus)133, PeerTerminated = (GattStatus)19;
        readonly BluetoothGattCallback callback;
        readonly object gate = new object();
        readonly HashSet<BluetoothGattCharacteristic> notifying = new HashSet<BluetoothGattCharacteristic>(), subscribed = new HashSet<BluetoothGattCharacteristic>();
        readonly Queue<Action> operations = new Queue<Action>();
        Task chain = Task.CompletedTask;
        bool busy, connected, closed;
        List<BluetoothGattService> services = new List<BluetoothGattService>();

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback) { Device = device; this.callback = callback; }

        public BluetoothDevice Device { get; }
        public IList<BluetoothGattService> Services => services;
        ISimulatedPeripheral Peripheral => Device.Peripheral;

        internal void Connect(bool autoConnect) {
            SimulatedAir.Track(this, true);
            Task.Run(async () => {
                var clock = Stopwatch.StartNew();
                while (!(SimulatedAir.RadioOn && Peripheral.Advertising)) {
                    if (closed) return;
                    if (!SimulatedAir.RadioOn || !autoConnect && clock.Elapsed > TimeSpan.FromSeconds(30)) {
                        Run(() => callback.OnConnectionStateChange(this, GattError, ProfileState.Disconnected));
                        return;
                    }
                    await Task.Delay(100);
                }
                await Task.Delay(20);
                lock (gate) { if (closed) return; connected = true; }
                Peripheral.Notified += OnNotified;
                Peripheral.Dropped += OnDropped;
                Peripheral.OnConnected();
                Run(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected));
            });
        }

        // Callbacks and notifications run in order on the chain; the next queued operation joins it once the current one is done.
        void Run(Action work, bool operation = false) {
            lock (gate) chain = chain.ContinueWith(async _ => {
                if (operation) await Task.Delay(5);
                try { if (!closed && (connected || !operation)) work(); }
                catch (Exception e) { Console.Error.WriteLine("[android] Bluetooth callback threw: " + e); }
                finally { if (operation) NextOperation(); }
            }, TaskScheduler.Default).Unwrap();
        }

        void NextOperation() {
            Action work;
            lock (gate) {
                busy = operations.Count > 0;
                if (!busy) return;
                work = operations.Dequeue();
            }
            Run(work, true);
        }

        /// <summary>
        /// This stub queues an operation made while another is still pending and returns true.
        /// Android's BluetoothGatt returns false for such a call until the previous operation's
        /// callback has arrived.
        /// </summary>
        bool Operation(Action work) {
            if (!connected) return false;
            lock (gate) { operations.Enqueue(work); if (busy) return true; }
            NextOperation();
            return true;
        }

        bool Drop() {
            lock (gate) { if (!connected) return false; connected = false; }
            Peripheral.Notified -= OnNotified;
            Peripheral.Dropped -= OnDropped;
            return true;
        }

        void OnDropped() {
            if (Drop()) Run(() => callback.OnConnectionStateChange(this, PeerTerminated, ProfileState.Disconnected));
        }

        internal void RadioOff() {
            if (!Drop()) return;
            Peripheral.OnDisconnected();
            Run(() => callback.OnConnectionStateChange(this, GattError, ProfileState.Disconnected));
        }

        void OnNotified(UUID service, UUID characteristic, byte[] value) {
            var c = services.FirstOrDefault(s => s.Uuid.Equals(service))?.Characteristics.FirstOrDefault(x => x.Uuid.Equals(characteristic));
            if (c == null) return;
            lock (gate) if (!notifying.Contains(c) || !subscribed.Contains(c)) return;
            var copy = (byte[])value.Clone();
            Run(() => { c.SetValue(copy); callback.OnCharacteristicChanged(this, c); });
        }

        public bool DiscoverServices() => Operation(() => {
            services = Peripheral.Services.Select(s => new BluetoothGattService(s.Key, s.Value)).ToList();
            callback.OnServicesDiscovered(this, GattStatus.Success);
        });

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic) => Operation(() => {
            var value = Peripheral.Read(characteristic.Service.Uuid, characteristic.Uuid);
            if (value != null) characteristic.SetValue(value);
            callback.OnCharacteristicRead(this, characteristic, value != null ? GattStatus.Success : GattStatus.ReadNotPermitted);
        });

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic) {
            var value = (byte[])characteristic.GetValue()?.Clone();
            return value != null && Operation(() => {
                var status = GattStatus.Success;
                try { Peripheral.Write(characteristic.Service.Uuid, characteristic.Uuid, value); }
                catch (Exception) { status = GattStatus.WriteNotPermitted; }
                callback.OnCharacteristicWrite(this, characteristic, status);
            });
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor) {
            var value = (byte[])descriptor.Value?.Clone();
            return value != null && Operation(() => {
                if (descriptor.Uuid.Equals(BluetoothGattDescriptor.ClientConfiguration))
                    lock (gate) if (value.Length > 0 && value[0] != 0) subscribed.Add(descriptor.Characteristic); else subscribed.Remove(descriptor.Characteristic);
                callback.OnDescriptorWrite(this, descriptor, GattStatus.Success);
            });
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) {
            lock (gate) if (enable) notifying.Add(characteristic); else notifying.Remove(characteristic);
            return true;
        }

        public bool RequestMtu(int mtu) => Operation(() => callback.OnMtuChanged(this, Math.Min(mtu, 517), GattStatus.Success));

        public void Close() {
            closed = true;
            if (Drop()) Peripheral.OnDisconnected();
            SimulatedAir.Track(this, false);
        }
    }
}

namespace Android.Bluetooth.LE {
    public enum ScanMode { Balanced = 1 }
    public enum ScanCallbackType { AllMatches = 1 }

    public abstract class ScanCallback : Java.Lang.Object {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
        public virtual void OnBatchScanResults(IList<ScanResult> results) { }
    }

    public sealed class ScanResult : Java.Lang.Object {
        internal ScanResult(BluetoothDevice device, int rssi) { Device = device; Rssi = rssi; }
        public BluetoothDevice Device { get; }
        public int Rssi { get; }
    }

    public sealed class ScanFilter : Java.Lang.Object {
        internal UUID ServiceUuid { get; private set; }

        public sealed class Builder : Java.Lang.Object {
            UUID service;
            public Builder SetServiceUuid(Android.OS.ParcelUuid serviceUuid) { service = serviceUuid.Uuid; return this; }
            public ScanFilter Build() => new ScanFilter { ServiceUuid = service };
        }
    }

    public sealed class ScanSettings : Java.Lang.Object {
        public sealed class Builder : Java.Lang.Object {
            /// <summary>
            /// The scan mode is ignored in this stub; on Android it trades scan frequency against
            /// power use.
            /// </summary>
            public Builder SetScanMode(ScanMode scanMode) => this;
            public ScanSettings Build() => new ScanSettings();
        }
    }

    // Reports every advertising peripheral that matches a filter, about every second, until stopped or the radio goes off.
    public sealed class BluetoothLeScanner : Java.Lang.Object {
        readonly Dictionary<ScanCallback, Timer> scans = new Dictionary<ScanCallback, Timer>();
        internal BluetoothLeScanner() { }

        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback) {
            lock (scans) {
                // In this stub, starting a scan with a callback that is already scanning simply
                // restarts it. Android instead reports an already-started error through the
                // callback's scan-failed method, which this stub's ScanCallback lacks.
                StopScan(callback);
                Timer timer = null;
                timer = new Timer(_ => Report(filters?.ToList(), callback, timer));
                scans[callback] = timer;
                timer.Change(50, 1000);
            }
        }

        void Report(List<ScanFilter> filters, ScanCallback callback, Timer timer) {
            lock (scans) {
                if (!scans.TryGetValue(callback, out var current) || current != timer) return;
                foreach (var p in SimulatedAir.InRange().Where(p => p.Advertising && (filters == null || filters.Count == 0 ||
                        filters.Any(f => f.ServiceUuid == null || p.AdvertisedServiceUuids.Contains(f.ServiceUuid)))))
                    try { callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(new BluetoothDevice(p), p.Rssi)); }
                    catch (Exception e) { Console.Error.WriteLine("[android] scan callback threw: " + e); }
            }
        }

        public void StopScan(ScanCallback callback) {
            lock (scans) if (scans.Remove(callback, out var timer)) timer.Dispose();
        }

        internal void StopAll() {
            lock (scans) { foreach (var t in scans.Values) t.Dispose(); scans.Clear(); }
        }
    }
}
