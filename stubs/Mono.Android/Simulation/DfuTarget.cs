// Stand-in for Mono.Android (the Williwaw fan's Nordic secure DFU bootloader): checks sizes and CRC-32 only; the init packet is only searched for the revision text (such as "v0.16") the fan then reports, nothing is signed or flashed.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Java.Util;

namespace Android.Bluetooth
{
    internal sealed class DfuTarget : SimulatedPeripheral
    {
        static readonly UUID Control = U("8EC90001-F315-4F60-9FB8-838830DAEA50"), Packet = U("8EC90002-F315-4F60-9FB8-838830DAEA50");
        static readonly int[] MaxSize = { 0, 256, 4096 }; // by object type: 1 command (init packet), 2 data (firmware)
        readonly SimulatedFan _fan;
        // Per object type: bytes received and their CRC-32, the same at the last executed object, the current object's start and size.
        readonly int[] _offset = new int[3], _execOffset = new int[3], _start = new int[3], _size = new int[3];
        readonly uint[] _crc = new uint[3], _execCrc = new uint[3];
        int _type = 1, _prn, _packets;
        bool _on, _initDone;
        byte[] _last = Array.Empty<byte>();
        readonly List<byte> _init = new List<byte>(); // the command object's bytes

        internal DfuTarget(SimulatedFan fan, string address)
        {
            _fan = fan;
            Address = address;
            AdvertisedServiceUuids = new[] { SimulatedFan.DfuService };
            Services = new Dictionary<UUID, IReadOnlyList<UUID>> { [SimulatedFan.DfuService] = new[] { Control, Packet } };
        }

        public override string Name => "Williwaw DFU";
        public override bool Advertising { get { lock (Gate) return _on; } }

        internal void Reset()
        {
            lock (Gate)
            {
                Array.Clear(_offset); Array.Clear(_execOffset); Array.Clear(_start); Array.Clear(_size);
                Array.Clear(_crc); Array.Clear(_execCrc);
                _type = 1; _prn = _packets = 0; _initDone = false; _on = true;
                _init.Clear();
            }
        }

        public override void OnDisconnected()
        {
            lock (Gate)
            {
                base.OnDisconnected();
                // The last data object was executed and nothing follows: the image is complete.
                if (_on && _initDone && _execOffset[2] > 0 && _offset[2] == _execOffset[2]) Finish();
            }
        }

        public override byte[] Read(UUID service, UUID c) { lock (Gate) return c.Equals(Control) ? _last : Array.Empty<byte>(); }

        public override void Write(UUID service, UUID c, byte[] v)
        {
            lock (Gate)
            {
                if (!_on || v == null || v.Length == 0) return;
                if (c.Equals(Packet))
                {
                    if (_type == 1) _init.AddRange(v);
                    _offset[_type] += v.Length;
                    _crc[_type] = Crc32(_crc[_type], v);
                    if (_prn > 0 && ++_packets % _prn == 0) Respond(0x03, 1, _offset[_type], (int)_crc[_type]);
                    return;
                }
                if (!c.Equals(Control)) return;
                int t = v.Length > 1 && v[1] is 1 or 2 ? v[1] : _type;
                switch (v[0])
                {
                    case 0x06: // select: max size, offset, CRC of what was received so far
                        _type = t;
                        Respond(0x06, 1, MaxSize[t], _offset[t], (int)_crc[t]);
                        break;
                    case 0x01: // create an object of the given size; unexecuted bytes are discarded
                        int size = v.Length >= 6 ? BitConverter.ToInt32(v, 2) : 0;
                        if (size <= 0 || size > MaxSize[t] || t == 2 && !_initDone) { Respond(0x01, size > MaxSize[t] ? 0x04 : 0x08); break; }
                        _type = t;
                        _start[t] = _offset[t] = t == 1 ? 0 : _execOffset[2];
                        _crc[t] = t == 1 ? 0 : _execCrc[2];
                        _size[t] = size;
                        if (t == 1) _init.Clear();
                        _packets = 0;
                        Respond(0x01, 1);
                        break;
                    case 0x02: // packet receipt notification every N packets
                        _prn = v.Length >= 3 ? v[1] | v[2] << 8 : 0;
                        Respond(0x02, 1);
                        break;
                    case 0x03:
                        Respond(0x03, 1, _offset[_type], (int)_crc[_type]);
                        break;
                    case 0x04: // execute the current object
                        if (_size[_type] == 0 || _offset[_type] - _start[_type] != _size[_type]) { Respond(0x04, 0x08); break; }
                        Respond(0x04, 1);
                        if (_type == 1) { _initDone = true; break; }
                        _execOffset[2] = _offset[2];
                        _execCrc[2] = _crc[2];
                        if (_size[2] < MaxSize[2]) Finish(); // a short object is the image's last one
                        break;
                    default:
                        Respond(v[0], 0x02);
                        break;
                }
            }
        }

        void Respond(int op, int result, params int[] values)
        {
            var b = new byte[3 + 4 * values.Length];
            b[0] = 0x60; b[1] = (byte)op; b[2] = (byte)result;
            for (int i = 0; i < values.Length; i++) Put(b, 3 + 4 * i, values[i], 4);
            _last = b;
            Notify(SimulatedFan.DfuService, Control, b);
        }

        // Validated: the bootloader resets, this peripheral goes quiet and the fan comes back on the revision the init packet names.
        void Finish()
        {
            _on = false;
            if (Connections > 0) Drop(300);
            var revision = Regex.Match(Encoding.ASCII.GetString(_init.ToArray()), @"v\d+\.\d+");
            Later(() => _fan.LeaveDfu(revision.Success ? revision.Value : null), 500);
        }

        internal static uint Crc32(uint crc, byte[] data)
        {
            crc = ~crc;
            foreach (var d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return ~crc;
        }
    }
}
