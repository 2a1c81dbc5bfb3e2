/*
 * Updates device firmware over Bluetooth LE through the Secure DFU control-point and packet
 * characteristics, taking the init and firmware images from embedded resources. Connect opens the
 * GATT link, finds both characteristics and enables control-point notifications. UploadFirmware
 * then requests a larger MTU, sends the init packet and, once that executes, sends the firmware in
 * objects sized by the device. Each command installs a fresh TaskCompletionSource in _executed,
 * writes the control point and waits with a timeout, and the GATT callbacks, run on the UI thread,
 * complete whichever source is current. Resuming and retrying compare a locally computed CRC32
 * with the offset and CRC that the device reports.
 */
using Android.Bluetooth;
using Android.OS;
using Android.Runtime;
using Java.Util;
using Plugin.XamarinNordicDFU;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cyrivia.Models;
using static Cyrivia.Droid.Services.FirmwareUpdate;

namespace Cyrivia.Droid.Services
{
    public class FirmwareUpdate : BluetoothGattCallback
    {
        /// <summary>
        /// Object type byte sent after the create opcode; the values match those of the select
        /// type.
        /// </summary>
        private enum SecureDFUCreateCommandType
        {
            CommmandObject = 0x01,
            DataObject = 0x02
        }
        private enum SecureDFUSelectCommandType
        {
            CommmandObject = 0x01,
            DataObject = 0x02
        }

        /// <summary>
        /// The first argument is a fraction from 0 to 1 (bytes sent divided by firmware size), and
        /// the second is the time elapsed since UploadFirmware began.
        /// </summary>
        public delegate void OnProgressChangedDelegate(float percentage, TimeSpan timeElapsed);
        public OnProgressChangedDelegate OnFirmwareProgressChanged;
        /// <summary>
        /// Shared limit for packet write attempts, checksum reads, init packet rounds and repeated
        /// firmware failures at one offset.
        /// </summary>
        const int MaxRetries = 3;
        private string firmwarePacketPath = string.Format("{0}.FW.{1}", nameof(Cyrivia), "williwaw.fw.app.bin");
        private string initPacketPath = string.Format("{0}.FW.{1}", nameof(Cyrivia), "williwaw.fw.app.dat");
        private Stream FirmwarePacket;
        private Stream InitPacket;
        private DateTime DFUStartTime = DateTime.Now;

        /// <summary>
        /// Control-point opcodes; each is the first byte of a write to _control.
        /// </summary>
        const byte CCreateObject = 0x01;
        const byte CSetPRN = 0x02;
        const byte SelectCommandPrefix = 6;
        const byte CChangeAdvertisedName = 0x02;
        private readonly byte[] CExecute = new byte[] { 0x04 };
        private readonly byte[] CCalculateCRC = new byte[] { 0x03 };

        private readonly UUID DFUSERVICE = UUID.FromString("0000FE59-0000-1000-8000-00805F9B34FB");
        private readonly UUID SECUREDFUCONTROL = UUID.FromString("8EC90001-F315-4F60-9FB8-838830DAEA50");
        private readonly UUID SECUREDFUPACKET = UUID.FromString("8EC90002-F315-4F60-9FB8-838830DAEA50");
        /// <summary>
        /// Standard client characteristic configuration descriptor, which is written to turn on
        /// notifications.
        /// </summary>
        private readonly UUID CLIENT_CHARACTERISTIC_CONFIG = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Assigned by Connect and set to null by the disconnect callback, so Connect must run
        /// again before another upload.
        /// </summary>
        public BluetoothGatt Device { get; set; }

        static TimeSpan TIMEOUT_COMMAND = TimeSpan.FromSeconds(5);

        BluetoothGattCharacteristic _control;
        BluetoothGattCharacteristic _packet;

        /// <summary>
        /// Single pending-operation signal shared by every command and callback, so only one
        /// operation can be outstanding at a time.
        /// </summary>
        TaskCompletionSource<bool> _executed;

        /// <summary>
        /// Replaced by OnMtuChanged; TransferData sends chunks of MTU - 3 bytes, e.g. 17 bytes
        /// before negotiation or 253 after a granted MTU of 256.
        /// </summary>
        int MTU = 20;

        /// <summary>
        /// Both streams are opened once here, and the send methods seek within them so retries and
        /// resumes reread the same data.
        /// </summary>
        public FirmwareUpdate()
        {
            var assembly = Assembly.GetAssembly(typeof(FanDevice));
            this.FirmwarePacket = assembly.GetManifestResourceStream(firmwarePacketPath);
            this.InitPacket = assembly.GetManifestResourceStream(initPacketPath);
        }

        /// <summary>
        /// Returns true only when the link is up, both DFU characteristics are found and
        /// notifications are enabled; a timeout at any step yields false.
        /// </summary>
        public async Task<bool> Connect(BluetoothDevice device)
        {
            var retVal = false;
            _executed = new TaskCompletionSource<bool>();

            // From API 23 the transport argument forces an LE connection; older versions use the
            // overload without it.
            if ((int)Build.VERSION.SdkInt >= 23)
                Device = device.ConnectGatt(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity,
                    false,
                    this,
                    BluetoothTransports.Le);

            else
                Device = device.ConnectGatt(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity,
                    false,
                    this);

            // OnConnectionStateChange completes _executed; if five seconds pass first, retVal
            // stays false.
            await Task.WhenAny(_executed.Task,
                        Task.Delay(TimeSpan.FromSeconds(5)));

            if (_executed.Task.IsCompleted && _executed.Task.IsCompletedSuccessfully && _executed.Task.Result)
            {
                _executed = new TaskCompletionSource<bool>();

                // The first lookup uses whatever services are already known; only if a
                // characteristic is missing does it run discovery and wait for
                // OnServicesDiscovered.
                var DFUService = Device.Services?.Where(s => s.Uuid.Equals(DFUSERVICE))?.FirstOrDefault();

                _control = DFUService?.Characteristics?.Where(c => c.Uuid.Equals(SECUREDFUCONTROL))?.FirstOrDefault();
                _packet = DFUService?.Characteristics?.Where(c => c.Uuid.Equals(SECUREDFUPACKET))?.FirstOrDefault();

                if (_control == null || _packet == null)
                {
                    Device.DiscoverServices();
                    await Task.WhenAny(_executed.Task,
                        Task.Delay(TIMEOUT_COMMAND));
                }

                // The lookup is repeated in either case, so a timed-out discovery still leaves a
                // characteristic null and the method returns false.
                DFUService = Device.Services?.Where(s => s.Uuid.Equals(DFUSERVICE))?.FirstOrDefault();

                _control = DFUService?.Characteristics?.Where(c => c.Uuid.Equals(SECUREDFUCONTROL))?.FirstOrDefault();
                _packet = DFUService?.Characteristics?.Where(c => c.Uuid.Equals(SECUREDFUPACKET))?.FirstOrDefault();

                if (_control == null || _packet == null)
                {
                    retVal = false;
                }
                else if (!await SetCharacteristicNotify(Device, _control))
                {
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
            }

            // Clearing the source makes later callbacks no-ops until the next operation installs a
            // new one.
            _executed = null;

            return retVal;
        }

        /// <summary>
        /// The MTU result is not checked: after success, failure or timeout the upload goes on
        /// using whatever MTU is stored.
        /// </summary>
        public async Task UploadFirmware()
        {
            DFUStartTime = DateTime.Now;
            _executed = new TaskCompletionSource<bool>();
            Device.RequestMtu(256);

            await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

            // Exceptions from selecting, transferring or checksum reading are not caught and
            // propagate to the caller.
            var retVal = await SendInitPacket();

            if (retVal)
            {
                await SendFirmware();
            }
        }

        public override void OnMtuChanged(BluetoothGatt gatt, int mtu, [GeneratedEnum] GattStatus status)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => {
                    // The reported MTU is stored whatever the status.
                    MTU = mtu;
                    if (status == GattStatus.Success)
                    {
                        _executed?.TrySetResult(true);
                    }
                    else
                    {
                        _executed?.TrySetResult(false);
                    }
                });
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => {
                    if (status == GattStatus.Success)
                    {
                        _executed?.TrySetResult(true);
                    }
                    else
                    {
                        _executed?.TrySetResult(false);
                    }
                });
        }

        /// <summary>
        /// Turns on local notification delivery, then writes the enable value to the configuration
        /// descriptor and waits up to one second for OnDescriptorWrite. Returns true when the
        /// characteristic has no such descriptor.
        /// </summary>
        private async Task<bool> SetCharacteristicNotify(BluetoothGatt gatt,
                                                         BluetoothGattCharacteristic characteristic)
        {
            gatt.SetCharacteristicNotification(characteristic, true);

            await Task.Delay(100);

            var descriptor = characteristic.GetDescriptor(CLIENT_CHARACTERISTIC_CONFIG);
            if (!(descriptor is null))
            {
                _executed = new TaskCompletionSource<bool>();
                descriptor?.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                gatt.WriteDescriptor(descriptor);
                var waitFor = _executed.Task;
                await Task.WhenAny(waitFor,
                                    Task.Delay(1000));

                // On timeout the task is not completed, so false is returned without reading
                // Result.
                return waitFor.IsCompleted && waitFor.Result;
            }

            return true;
        }

        /// <summary>
        /// Control-point responses arrive as notifications. Any notification completes the pending
        /// operation with true, and callers read the response bytes from _control afterwards. As a
        /// result, ExecuteCommand, SetPRN and CreateCommand report success whenever any
        /// notification arrives within the timeout, without checking its content.
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt,
                                             BluetoothGattCharacteristic characteristic)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => {
                    var data = characteristic.GetValue();
                    _executed?.TrySetResult(true);
                });
        }

        public override void OnConnectionStateChange(BluetoothGatt gatt,
                                                     [GeneratedEnum] GattStatus status,
                                                     [GeneratedEnum] ProfileState newState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => {
                    switch (newState)
                    {
                        case ProfileState.Connected:
                            {
                                if (status == GattStatus.Success)
                                {
                                    _executed?.TrySetResult(true);
                                }
                                else
                                {
                                    _executed?.TrySetResult(false);
                                }
                            }
                            break;
                        case ProfileState.Disconnected:
                            {
                                // A disconnect fails any pending wait and closes the GATT handle.
                                _executed?.TrySetResult(false);
                                gatt.Close();
                                Device = null;
                            }
                            break;
                    }
                });
        }

        public override void OnDescriptorWrite(BluetoothGatt gatt,
                                               BluetoothGattDescriptor descriptor,
                                               [GeneratedEnum] GattStatus status)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => {
                    if (status == GattStatus.Success)
                    {
                        _executed?.TrySetResult(true);
                    }
                    else
                    {
                        _executed?.TrySetResult(false);
                    }
                });
        }

        /// <summary>
        /// Sends the init packet as one command object and executes it. If the device already holds
        /// a prefix of the packet whose CRC matches, sending resumes from there, or the object is
        /// executed directly when the prefix is complete. Example with a 141-byte packet: a
        /// matching offset of 141 executes at once, a matching offset of 64 skips Create and sends
        /// bytes 64 to 141, and a mismatch restarts from 0.
        /// </summary>
        private async Task<bool> SendInitPacket()
        {
            var file = InitPacket;

            var imageSize = (int)file.Length;

            var crc = new CRC32();

            var info = await SelectCommand(SecureDFUSelectCommandType.CommmandObject);

            bool resumeSendingInitPacket = false;
            // An offset of 0 or one beyond the file size gives nothing usable to resume from.
            if ((info.offset > 0) && (info.offset <= imageSize))
            {
                var data = new byte[info.offset];
                file.Seek(0, SeekOrigin.Begin);
                file.Read(data, 0, info.offset);
                crc.Update(data);

                // Both values are cast to int, so the comparison covers the same 32 bits.
                if ((int)crc.Value == info.CRC32)
                {
                    if (info.offset == imageSize)
                    {
                        return await ExecuteCommand();
                    }

                    resumeSendingInitPacket = true;
                }
                else
                {
                    // On a mismatch the local CRC is discarded and, because resume stays false, a
                    // fresh object is created from offset 0.
                    crc.Reset();
                    info.offset = 0;
                }
            }

            // Sets the packet receipt notification interval to 0, so TransferData writes packets
            // without waiting for per-packet receipts.
            var prn = await SetPRN(0);

            if (!prn)
            {
                return false;

            }

            // Up to MaxRetries rounds; every round after the first recreates the object and
            // resends from offset 0.
            var attempt = 1;
            while (attempt <= MaxRetries)
            {
                if (!resumeSendingInitPacket)
                {
                    var created = await CreateCommand(SecureDFUCreateCommandType.CommmandObject, imageSize);
                    if (!created)
                    {
                        return false;
                    }
                }

                // The CRC continues from any resumed prefix, so it always covers the whole packet
                // from byte 0.
                await TransferData(crc, file, info.offset, imageSize);

                var checksum = await ReadChecksum();

                info.offset = checksum.offset;
                info.CRC32 = checksum.CRC32;
                var calculatedCRC = crc.Value;
                var remoteCRC = (uint)checksum.CRC32;

                if (calculatedCRC == remoteCRC)
                {
                    break;
                }

                if (attempt >= MaxRetries)
                {
                    return false;
                }

                attempt++;
                resumeSendingInitPacket = false;
                info.offset = 0;
                info.CRC32 = 0;
                file.Seek(0, SeekOrigin.Begin);
                crc.Reset();
            }

            // Asks the device to act on the complete init packet; the firmware is sent only if
            // this reports success.
            return await ExecuteCommand();
        }

        private async Task<bool> ExecuteCommand()
        {
            _executed = new TaskCompletionSource<bool>();

            _control.SetValue(CExecute);

            Device.WriteCharacteristic(_control);
            await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

            return _executed.Task.IsCompleted && _executed.Task.IsCompletedSuccessfully && _executed.Task.Result;
        }

        /// <summary>
        /// Three-byte command: opcode, then the interval as a little-endian 16-bit value.
        /// </summary>
        private async Task<bool> SetPRN(int prn)
        {
            var data = new byte[] { CSetPRN, 0, 0 };
            SetUint16LSB(data, 1, prn);

            _executed = new TaskCompletionSource<bool>();

            _control.SetValue(data);

            Device.WriteCharacteristic(_control);
            await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

            return _executed.Task.IsCompleted && _executed.Task.IsCompletedSuccessfully && _executed.Task.Result;
        }

        /// <summary>
        /// Reads the device's state for one object type. The response needs at least 15 bytes and
        /// 0x01 in byte 2. Bytes 3, 7 and 11 begin the maximum object size, the current offset and
        /// the CRC, each a 32-bit value read with BitConverter. Any other response throws instead
        /// of returning false.
        /// </summary>
        private async Task<ObjectInfo> SelectCommand(SecureDFUSelectCommandType command)
        {
            var info = new ObjectInfo();
            var done = new TaskCompletionSource<bool>();

            _executed = new TaskCompletionSource<bool>();

            _control.SetValue(new byte[] { SelectCommandPrefix, (byte)command });

            Device.WriteCharacteristic(_control);
            await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

            var value = _control.GetValue();
            if (!(_executed.Task.IsCompleted && _executed.Task.Result) || value == null || value.Length < 15 || value[2] != 0x01)
            {
                throw new Exception("Cannot select object");
            }

            info.maxSize = (int)BitConverter.ToUInt32(value, 3);
            info.offset = (int)BitConverter.ToUInt32(value, 7);
            info.CRC32 = (int)BitConverter.ToUInt32(value, 11);

            return info;
        }

        /// <summary>
        /// Six-byte command: opcode, object type, then the size as a little-endian 32-bit value; a
        /// size of 4096 is written as 00 10 00 00.
        /// </summary>
        private async Task<bool> CreateCommand(SecureDFUCreateCommandType type, int size)
        {
            var data = new byte[] { CCreateObject, (byte)type, 0, 0, 0, 0 };
            SetUInt32LSB(data, 2, size);

            _executed = new TaskCompletionSource<bool>();

            _control.SetValue(data);

            Device.WriteCharacteristic(_control);
            await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

            return _executed.Task.IsCompleted && _executed.Task.IsCompletedSuccessfully && _executed.Task.Result;
        }

        /// <summary>
        /// Returns the end of the object that contains the offset, capped at the firmware size.
        /// With objects of 4096 bytes and firmware of 10000 bytes, offset 5000 gives 8192, offset
        /// 4096 gives 8192 (a boundary starts the next object) and offset 9000 gives 10000.
        /// </summary>
        private int GetCurrentObjectEnd(int offset, int objectSize, long firmwareSize)
        {
            var currentObject = offset / objectSize;
            var objectEnd = (objectSize * currentObject) + objectSize;

            if (objectEnd < firmwareSize)
            {
                return objectEnd;
            }

            return (int)firmwareSize;
        }

        /// <summary>
        /// Streams bytes from offsetStart up to offsetEnd, or to end of file when offsetEnd is -1,
        /// in chunks of MTU - 3 bytes, adding each chunk to the CRC, and returns the byte count.
        /// With a 253-byte chunk, the range 0 to 600 is sent as 253, 253 and 94 bytes. Every
        /// failure surfaces as a "Cannot send data" exception.
        /// </summary>
        private async Task<int> TransferData(CRC32 crc, Stream file, int offsetStart = 0, int offsetEnd = -1)
        {
            int bytesWritten = 0;

            try
            {
                int MAX_READ_BYTES = MTU - 3; //Protocol overhead

                file.Seek(offsetStart, SeekOrigin.Begin);

                var data = new byte[MAX_READ_BYTES];
                int packetsSent = 0;
                var offset = offsetStart;
                while (true)
                {
                    var maxRead = MAX_READ_BYTES;

                    if (offsetEnd > -1)
                    {
                        var maxToRead = (offsetEnd - offset);
                        if (maxToRead <= 0)
                        {
                            break;
                        }
                        maxRead = Math.Min(maxRead, maxToRead);
                    }

                    var read = file.Read(data, 0, maxRead);

                    if (read <= 0)
                    {
                        break;
                    }

                    offset += read;

                    byte[] pending;
                    // A short last chunk is copied into an exact-size array so that neither the
                    // packet nor the CRC includes stale bytes from earlier reads; full chunks
                    // reuse the buffer as is.
                    if (read < MAX_READ_BYTES)
                    {
                        pending = new byte[read];
                        Array.Copy(data, pending, read);
                    }
                    else
                    {
                        pending = data;
                    }

                    _packet.SetValue(pending);
                    var attempt = 1;
                    // A false return means the write was not started; it is attempted up to
                    // MaxRetries times in total, with 30 ms between attempts.
                    while (!Device.WriteCharacteristic(_packet))
                    {
                        if (attempt++ >= MaxRetries)
                        {
                            throw new Exception("Cannot write packet");
                        }
                        await Task.Delay(30);
                    }

                    // With receipts turned off, this fixed pause is the only pacing between
                    // packets.
                    await Task.Delay(30);

                    packetsSent++;
                    bytesWritten += pending.Length;

                    crc.Update(pending);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Cannot send data", e);
            }

            return bytesWritten;
        }

        /// <summary>
        /// Sends the calculate-checksum command, retrying up to MaxRetries times with 100 ms
        /// pauses, then parses the offset from byte 3 and the CRC from byte 7 of the control-point
        /// value.
        /// </summary>
        private async Task<ObjectChecksum> ReadChecksum()
        {
            var checksum = new ObjectChecksum();
            int retry = 0;
            while (retry < MaxRetries)
            {
                try
                {
                    _executed = new TaskCompletionSource<bool>();

                    _control.SetValue(CCalculateCRC);
                    Device.WriteCharacteristic(_control);

                    await Task.WhenAny(_executed.Task,
                               Task.Delay(TIMEOUT_COMMAND));

                    // A source completed with false still counts as success here; only a timeout
                    // leads to another attempt.
                    if (!_executed.Task.IsCompletedSuccessfully)
                    {
                        throw new Exception();
                    }

                    break;
                }
                catch (Exception)
                {
                    await Task.Delay(100);
                }
                retry += 1;
            }

            // Success breaks before the counter increases, so retry reaches MaxRetries only when
            // every attempt timed out.
            if (retry == MaxRetries)
            {
                throw new Exception("Cannot read checksum");
            }

            SetChecksum(checksum, _control.GetValue().ToArray());
            return checksum;
        }

        private void SetChecksum(ObjectChecksum checksum, byte[] data)
        {
            checksum.offset = (int)BitConverter.ToUInt32(data, 3);
            checksum.CRC32 = (int)BitConverter.ToUInt32(data, 7);
        }

        /// <summary>
        /// Writes the low byte first; 0x1234 becomes 34 12.
        /// </summary>
        private void SetUint16LSB(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value & 0xFF);
            data[offset + 1] = (byte)((value >> 8) & 0xFF);
        }

        private void SetUInt32LSB(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value & 0xFF);
            data[offset + 1] = (byte)((value >> 8) & 0xFF);
            data[offset + 2] = (byte)((value >> 16) & 0xFF);
            data[offset + 3] = (byte)((value >> 24) & 0xFF);
        }

        /// <summary>
        /// Sends the firmware one device-sized object at a time: create, transfer, compare CRCs,
        /// then execute and create the next object. A CRC mismatch rewinds to the start of the
        /// object that holds the device's offset, rebuilds the CRC from the file and recreates that
        /// object. Failures end the method quietly with no result for the caller, and it stops
        /// after MaxRetries failures in a row at the same offset.
        /// </summary>
        private async Task SendFirmware()
        {
            var file = FirmwarePacket;

            var firmwareSize = file.Length;

            var info = await SelectCommand(SecureDFUSelectCommandType.DataObject);

            var objectSize = info.maxSize;

            var crc = new CRC32();
            // Data the device already holds is fed into the CRC first, so later comparisons cover
            // the firmware from byte 0.
            if (info.offset > 0)
            {
                var sent = new byte[info.offset];
                file.Seek(0, SeekOrigin.Begin);
                file.Read(sent, 0, sent.Length);
                crc.Update(sent);
            }

            // The first object covers the remaining bytes, capped at the maximum size; with 10000
            // bytes, a 4096-byte maximum and offset 0, it is 4096 bytes.
            var objectCount = (int)(firmwareSize - info.offset);
            objectCount = Math.Min(objectCount, objectSize);

            if (objectCount > 0)
            {
                var created = await CreateCommand(SecureDFUCreateCommandType.DataObject, objectCount);
                if (!created)
                {
                    return;
                }
            }

            var LastOffsetFailed = 0;
            var LastOffsetFailCount = 0;

            while (true)
            {
                var endOffset = GetCurrentObjectEnd(info.offset, objectSize, firmwareSize);
                var objectOffset = info.offset;
                var startoffset = objectOffset;
                while (true)
                {
                    // TransferData already stops at endOffset, so one pass normally fills the
                    // object; the next pass leaves once the offset is on an object boundary or at
                    // the end of the file. Example: 0 to 4096 is sent and 4096 % 4096 == 0 ends
                    // the loop.
                    if (startoffset < objectOffset && ((objectOffset % objectSize == 0)
                        || objectOffset == firmwareSize))
                    {
                        break;
                    }

                    var bytesWritten = await TransferData(crc, file, objectOffset, endOffset);
                    if (bytesWritten <= 0)
                    {
                        break;
                    }

                    objectOffset += bytesWritten;
                    OnFirmwareProgressChanged?.Invoke((float)objectOffset / (float)firmwareSize, DateTime.Now - DFUStartTime);
                }

                // A checksum is requested only when bytes were sent; otherwise the values from
                // SelectCommand are compared.
                if (info.offset != objectOffset)
                {
                    var checksum = await ReadChecksum();
                    info.CRC32 = checksum.CRC32;
                    info.offset = checksum.offset;
                }

                var localCRC = crc.Value;
                var remoteCRC = (uint)info.CRC32;
                if (localCRC == remoteCRC)
                {
                    var executed = await ExecuteCommand();
                    if (!executed)
                    {
                        return;
                    }

                    if (firmwareSize == info.offset)
                    {
                        break;
                    }

                    // The next object is the smaller of the maximum size and the bytes left; with
                    // 10000 bytes and an offset of 8192, it is 1808 bytes.
                    objectCount = objectSize;
                    if (info.offset + objectSize > firmwareSize)
                    {
                        objectCount = (int)(firmwareSize - info.offset);
                    }
                    if (await CreateCommand(SecureDFUCreateCommandType.DataObject, objectCount))
                    {
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Rewinds to the start of the object that holds the device's offset. With
                    // 4096-byte objects and 10000 bytes, offset 6000 gives start 4096 and a
                    // 4096-byte object, and offset 9000 gives start 8192 and a 1808-byte object.
                    objectCount = objectSize;
                    var lastObjectIndex = info.offset / objectSize;
                    var modulo = lastObjectIndex * objectSize;
                    var leftInLastObject = (int)(firmwareSize - modulo);
                    if (modulo + objectSize > firmwareSize)
                    {
                        objectCount = leftInLastObject;
                    }
                    info.offset = modulo;
                    // The CRC is rebuilt from the file over the bytes before the rewind point, so
                    // it again matches what the device has already accepted.
                    file.Seek(0, SeekOrigin.Begin);
                    var data = new byte[modulo];
                    crc.Reset();
                    if (modulo > 0)
                    {
                        file.Read(data, 0, data.Length);
                        crc.Update(data);
                    }

                    // Failures are counted per start offset, and a new offset resets the count, so
                    // MaxRetries failures in a row at one offset end the upload.
                    if (LastOffsetFailed != modulo)
                    {
                        LastOffsetFailed = modulo;
                        LastOffsetFailCount = 0;
                    }

                    LastOffsetFailCount++;

                    if (LastOffsetFailCount == MaxRetries)
                    {
                        return;
                    }

                    var created = await CreateCommand(SecureDFUCreateCommandType.DataObject, objectCount);

                    if (!created)
                    {
                        break;
                    }

                    continue;
                }
            }
        }
    }
}
