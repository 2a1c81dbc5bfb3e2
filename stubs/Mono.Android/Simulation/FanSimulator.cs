// Stand-in for Mono.Android (the Williwaw fan behind Android.Bluetooth): state and protocol only; no motor or air physics, sensors never drift and leave range only when a test takes one away (LoseSensor), no bonding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Java.Util;

namespace Android.Bluetooth
{
    internal static class FanSimulator
    {
        internal static IEnumerable<ISimulatedPeripheral> CreateFromEnvironment()
        {
            int n = int.TryParse(Environment.GetEnvironmentVariable("CYRIVIA_FANS"), out var c) ? c : 1;
            var fw = Environment.GetEnvironmentVariable("CYRIVIA_FAN_FIRMWARE");
            for (int i = 1; i <= n; i++)
                yield return new SimulatedFan(i, string.IsNullOrEmpty(fw) ? SimulatedFan.Package : fw);
        }
    }

    internal abstract class SimulatedPeripheral : ISimulatedPeripheral
    {
        protected readonly object Gate = new object();
        protected int Connections;
        Task _tail = Task.CompletedTask;
        public string Address { get; protected set; }
        public abstract string Name { get; }
        public int Rssi => -44 - Random.Shared.Next(4);
        public abstract bool Advertising { get; }
        public IReadOnlyList<UUID> AdvertisedServiceUuids { get; protected set; }
        public IReadOnlyDictionary<UUID, IReadOnlyList<UUID>> Services { get; protected set; }
        public event Action<UUID, UUID, byte[]> Notified;
        public event Action Dropped;
        public virtual void OnConnected() { lock (Gate) Connections++; }
        public virtual void OnDisconnected() { lock (Gate) Connections = Math.Max(0, Connections - 1); }
        public abstract byte[] Read(UUID service, UUID characteristic);
        public abstract void Write(UUID service, UUID characteristic, byte[] value);

        // Runs actions in order on the thread pool, a few ms apart, never on the caller's thread.
        protected void Later(Action a, int ms = 5)
        {
            lock (Gate) _tail = _tail.ContinueWith(_ => { Thread.Sleep(ms); a(); }, TaskScheduler.Default);
        }
        protected void Notify(UUID s, UUID c, byte[] v) { if (Connections > 0) Later(() => Notified?.Invoke(s, c, v)); }
        protected void Drop(int ms)
        {
            lock (Gate) Connections = 0;
            Later(() => Dropped?.Invoke(), ms);
        }
        protected static UUID U(string s) => UUID.FromString(s);
        protected static void Put(byte[] b, int at, int v, int len)
        {
            for (int i = 0; i < len; i++) b[at + i] = (byte)(v >> (8 * i));
        }
    }

    internal sealed class SimulatedFan : SimulatedPeripheral
    {
        internal const string Package = "v0.16";
        static readonly UUID Williwaw = U("0bc70000-ac91-4a15-ae2d-4fad27e55276"), Command = U("0bc70001-ac91-4a15-ae2d-4fad27e55276"),
            FanControl = U("0bc70002-ac91-4a15-ae2d-4fad27e55276"), Sensors = U("0bc70003-ac91-4a15-ae2d-4fad27e55276"),
            SensorList = U("0bc70004-ac91-4a15-ae2d-4fad27e55276"), OnlineTime = U("0bc70005-ac91-4a15-ae2d-4fad27e55276"),
            FanState = U("0bc70006-ac91-4a15-ae2d-4fad27e55276"), DeviceName = U("0bc70007-ac91-4a15-ae2d-4fad27e55276"),
            DeviceInfo = U("0000180A-0000-1000-8000-00805F9B34FB"), FirmwareRevision = U("00002A26-0000-1000-8000-00805F9B34FB"),
            Buttonless = U("8EC90003-F315-4F60-9FB8-838830DAEA50");
        internal static readonly UUID DfuService = U("0000FE59-0000-1000-8000-00805F9B34FB");

        sealed class Sensor
        {
            public byte[] Address; public double Raw, Offset; public byte Rssi, Battery;
            public double Temp => Raw + Offset;
            public byte[] Bytes()
            {
                var b = new byte[10];
                Address.CopyTo(b, 0);
                b[6] = Rssi; b[7] = Battery;
                Put(b, 8, (short)Math.Round(Temp * 100), 2);
                return b;
            }
        }

        // FANCONTROL bytes: [0] power switch, [1] speed 1-15, [2] oscillation, [3] oscillation speed 1-3,
        // [12] auto mode (0 none, 1 thermostat, 2 temperature differential), [13] its target; [15..18] come from the timers.
        readonly byte[] _control = new byte[19];
        readonly List<Sensor> _sensors = new List<Sensor>();
        readonly byte[][] _picked = { new byte[6], new byte[6] };
        readonly DfuTarget _dfu;
        string _name, _firmware;
        int _startLeft, _stopLeft, _relays, _cursor;
        byte _lastCommand;
        bool _inDfu;
        DateTime _boot = DateTime.UtcNow;
        Timer _clock, _relay;

        internal SimulatedFan(int index, string firmware)
        {
            Address = $"C4:64:E3:00:00:{index:X2}";
            _name = index == 1 ? "Williwaw" : $"Williwaw {index}";
            _firmware = firmware;
            _control[1] = 5; _control[3] = 2; _control[13] = 19;
            double[] temps = { 21.5, 24.0, 22.8 };
            for (int k = 0; k < temps.Length; k++)
                _sensors.Add(new Sensor { Address = new byte[] { (byte)(0x31 + k), (byte)(0xA0 + index), 0x5E, 0x42, 0xC4, 0xD8 }, Raw = temps[k], Rssi = (byte)(72 - 7 * k), Battery = (byte)(95 - 10 * k) });
            AdvertisedServiceUuids = new[] { Williwaw };
            Services = new Dictionary<UUID, IReadOnlyList<UUID>>
            {
                [Williwaw] = new[] { Command, FanControl, Sensors, SensorList, OnlineTime, FanState, DeviceName },
                [DeviceInfo] = new[] { FirmwareRevision },
                [DfuService] = new[] { Buttonless },
            };
            _dfu = new DfuTarget(this, $"C4:64:E3:00:D0:{index:X2}");
            FanMemory.Recall(Address, ref _name, ref _firmware, _picked);
        }

        public override string Name { get { lock (Gate) return _name; } }
        public override bool Advertising { get { lock (Gate) return !_inDfu; } }

        public override void OnConnected()
        {
            lock (Gate)
            {
                base.OnConnected();
                if (_relay != null) return;
                _relays = 0;
                _relay = new Timer(_ => Relay(), null, 1000, Timeout.Infinite);
            }
        }

        public override void OnDisconnected()
        {
            lock (Gate)
            {
                base.OnDisconnected();
                if (Connections == 0) StopRelay();
            }
        }

        void StopRelay()
        {
            _relay?.Dispose();
            _relay = null;
        }

        // The fan relays its wireless sensors' readings 1, 3 and 7 s after a connection, then every 8 s.
        void Relay()
        {
            lock (Gate)
            {
                if (Connections == 0) return;
                foreach (var s in _sensors) Notify(Williwaw, SensorList, s.Bytes());
                _relay?.Change(Math.Min(8000, 1000 << Math.Min(++_relays, 3)), Timeout.Infinite);
            }
        }

        // Sensor `index` (in the order of SENSORLIST) goes out of range: the fan then reports it with RSSI 0.
        internal void LoseSensor(int index)
        {
            lock (Gate)
            {
                var before = Snapshot();
                _sensors[index].Rssi = 0;
                Publish(before);
            }
        }

        Sensor Picked(int i) => _sensors.FirstOrDefault(s => s.Address.SequenceEqual(_picked[i]));
        static int Minutes(int seconds) => (seconds + 59) / 60;

        bool Running()
        {
            if (_control[0] != 1) return false;
            Sensor a = Picked(0), b = Picked(1);
            if (_control[12] == 1 && a != null) return a.Temp > _control[13];
            if (_control[12] == 2 && a != null && b != null) return Math.Abs(a.Temp - b.Temp) > _control[13];
            return true;
        }

        byte[] ControlBytes()
        {
            var b = (byte[])_control.Clone();
            Put(b, 15, Minutes(_startLeft), 2);
            Put(b, 17, Minutes(_stopLeft), 2);
            return b;
        }

        // FANSTATE: [0] motor running, [1] timer reported (1 start, 2 stop), [2..5] its seconds left.
        byte[] StateBytes()
        {
            int mode = _startLeft > 0 ? 1 : _stopLeft > 0 ? 2 : 0;
            var b = new byte[6];
            b[0] = (byte)(Running() ? 1 : 0);
            b[1] = (byte)mode;
            Put(b, 2, mode == 1 ? _startLeft : mode == 2 ? _stopLeft : 0, 4);
            return b;
        }

        // SENSORS: sensor A then B, 10 bytes each; a picked sensor out of range reports RSSI 0, none picked is all zeros.
        byte[] SensorBytes()
        {
            var b = new byte[20];
            for (int i = 0; i < 2; i++)
            {
                var s = Picked(i);
                if (s != null) s.Bytes().CopyTo(b, 10 * i);
                else _picked[i].CopyTo(b, 10 * i);
            }
            return b;
        }

        byte[][] Snapshot() => new[] { ControlBytes(), StateBytes(), SensorBytes() };

        void Publish(byte[][] before, bool tick = false)
        {
            var now = Snapshot();
            bool control = !now[0].SequenceEqual(before[0]);
            if (control) Notify(Williwaw, FanControl, now[0]);
            if (tick ? control || now[1][0] != before[1][0] || now[1][1] != before[1][1] : !now[1].SequenceEqual(before[1]))
                Notify(Williwaw, FanState, now[1]);
            if (!now[2].SequenceEqual(before[2])) Notify(Williwaw, Sensors, now[2]);
        }

        public override byte[] Read(UUID service, UUID c)
        {
            lock (Gate)
            {
                if (c.Equals(FanControl)) return ControlBytes();
                if (c.Equals(FanState)) return StateBytes();
                if (c.Equals(Sensors)) return SensorBytes();
                if (c.Equals(SensorList)) return _sensors[_cursor++ % _sensors.Count].Bytes();
                if (c.Equals(DeviceName)) return Encoding.UTF8.GetBytes(_name);
                if (c.Equals(FirmwareRevision)) return Encoding.UTF8.GetBytes(_firmware);
                if (c.Equals(Command)) return new[] { _lastCommand };
                if (c.Equals(OnlineTime))
                {
                    var b = new byte[4];
                    Put(b, 0, (int)(DateTime.UtcNow - _boot).TotalSeconds, 4);
                    return b;
                }
                return Array.Empty<byte>();
            }
        }

        public override void Write(UUID service, UUID c, byte[] v)
        {
            lock (Gate)
            {
                if (_inDfu || v == null || v.Length == 0) return;
                var before = Snapshot();
                if (c.Equals(Command))
                    RunCommand(_lastCommand = v[0]);
                else if (c.Equals(FanControl) && v.Length == 19)
                {
                    int start = v[16] << 8 | v[15], stop = v[18] << 8 | v[17];
                    if (start != Minutes(_startLeft)) _startLeft = start * 60;
                    if (stop != Minutes(_stopLeft)) _stopLeft = stop * 60;
                    Array.Copy(v, _control, 15);
                    _control[0] = (byte)(v[0] > 0 ? 1 : 0);
                    _control[1] = (byte)Math.Clamp((int)v[1], 1, 15);
                    _control[2] = (byte)(v[2] > 0 ? 1 : 0);
                    _control[3] = (byte)Math.Clamp((int)v[3], 1, 3);
                    if (_startLeft > 0 || _stopLeft > 0) _clock ??= new Timer(_ => Tick(), null, 1000, 1000);
                }
                else if (c.Equals(Sensors) && v.Length >= 14)
                {
                    Array.Copy(v, 0, _picked[0], 0, 6);
                    Array.Copy(v, 8, _picked[1], 0, 6);
                    FanMemory.Keep(Address, _name, _firmware, _picked);
                }
                else if (c.Equals(DeviceName))
                {
                    _name = Encoding.UTF8.GetString(v, 0, Math.Min(v.Length, 20));
                    FanMemory.Keep(Address, _name, _firmware, _picked);
                    Notify(Williwaw, DeviceName, Encoding.UTF8.GetBytes(_name));
                }
                else if (c.Equals(Buttonless))
                {
                    // Nordic buttonless DFU: indicate [response, opcode, result]; 0x01 = enter bootloader.
                    Notify(DfuService, Buttonless, new byte[] { 0x20, v[0], (byte)(v[0] == 1 ? 1 : 2) });
                    if (v[0] == 1) EnterDfu();
                }
                Publish(before);
            }
        }

        void RunCommand(byte command)
        {
            switch (command)
            {
                case 0: _control[2] = 0; break;
                case 2: _control[0] ^= 1; break;
                case 3: _control[2] ^= 1; break;
                case 4:
                    // Calibrate: sensors A and B are taken to be side by side, each is offset to read their mean.
                    Sensor a = Picked(0), b = Picked(1);
                    if (a == null || b == null) break;
                    double mean = (a.Raw + b.Raw) / 2;
                    a.Offset = mean - a.Raw;
                    b.Offset = mean - b.Raw;
                    Notify(Williwaw, SensorList, a.Bytes());
                    Notify(Williwaw, SensorList, b.Bytes());
                    break;
            }
        }

        // Start timer switches on at zero; stop timer counts while switched on and switches off at zero.
        void Tick()
        {
            lock (Gate)
            {
                var before = Snapshot();
                if (_startLeft > 0 && --_startLeft == 0) _control[0] = 1;
                if (_stopLeft > 0 && _control[0] == 1 && --_stopLeft == 0) _control[0] = 0;
                if (_startLeft == 0 && _stopLeft == 0)
                {
                    _clock?.Dispose();
                    _clock = null;
                }
                Publish(before, true);
            }
        }

        void EnterDfu()
        {
            _inDfu = true;
            StopRelay();
            Drop(300);
            Later(() =>
            {
                _dfu.Reset();
                lock (SimulatedAir.Peripherals) if (!SimulatedAir.Peripherals.Contains(_dfu)) SimulatedAir.Add(_dfu);
            }, 200);
        }

        // Back from the bootloader on the revision it was sent; an init packet that names none leaves the fan's revision as it was.
        internal void LeaveDfu(string firmware)
        {
            lock (Gate)
            {
                _firmware = firmware ?? _firmware;
                FanMemory.Keep(Address, _name, _firmware, _picked);
                _boot = DateTime.UtcNow;
                _inDfu = false;
            }
        }
    }
}
