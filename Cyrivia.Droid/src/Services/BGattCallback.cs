/*
 * Turns Android GATT callbacks into settable delegates, so the owning service can handle
 * connection, discovery, read, write, notification and descriptor events. All but the connection
 * event pass the device address rather than the gatt object. Each override calls its delegate
 * without a null check, so the delegates must be assigned before a connection that can raise them.
 */
using Android.Bluetooth;
using System;

namespace Cyrivia.Services {
    public class BGattCallback : BluetoothGattCallback {
        public Action<string, GattStatus> DescriptorWrite { get; set; }
        /// <summary>
        /// The only delegate that receives the BluetoothGatt itself rather than just its address.
        /// </summary>
        public Action<BluetoothGatt, GattStatus, ProfileState> ConnectionStateChange { get; set; }
        public Action<string, GattStatus> ServicesDiscovered { get; set; }
        public Action<string, Java.Util.UUID, GattStatus> CharacteristicWrite { get; set; }
        public Action<string, Java.Util.UUID, byte[], GattStatus> CharacteristicRead { get; set; }
        public Action<string, Java.Util.UUID, byte[]> CharacteristicChanged { get; set; }

        public override void OnConnectionStateChange(
            BluetoothGatt gatt, 
            GattStatus status, 
            ProfileState newState) {
            ConnectionStateChange(gatt, status, newState);
        }

        public override void OnServicesDiscovered(
            BluetoothGatt gatt, 
            GattStatus status) {
            ServicesDiscovered(gatt.Device.Address, status);
        }

        public override void OnCharacteristicWrite(
            BluetoothGatt gatt, 
            BluetoothGattCharacteristic characteristic, 
            GattStatus status) {
            CharacteristicWrite(gatt.Device.Address, characteristic.Uuid, status);
        }

        public override void OnCharacteristicRead(
            BluetoothGatt gatt,
            BluetoothGattCharacteristic characteristic,
            GattStatus status) {
            // The value is passed only on success and is null otherwise, so handlers must check
            // the status or the null value before using the bytes.
            CharacteristicRead(gatt.Device.Address, characteristic.Uuid, status == GattStatus.Success ? characteristic.GetValue() : null, status);
        }

        public override void OnCharacteristicChanged(
            BluetoothGatt gatt,
            BluetoothGattCharacteristic characteristic) {
            // Raised for notifications and indications. It carries no status, only the
            // characteristic's current value.
            CharacteristicChanged(gatt.Device.Address, characteristic.Uuid, characteristic.GetValue());
        }

        public override void OnDescriptorWrite(
            BluetoothGatt gatt, 
            BluetoothGattDescriptor descriptor, 
            GattStatus status) {
            DescriptorWrite(gatt.Device.Address, status);
        }

        /// <summary>
        /// Empty, so the completion of a reliable write is not reported to any delegate.
        /// </summary>
        public override void OnReliableWriteCompleted(
            BluetoothGatt gatt, 
            GattStatus status) { }
    }
}
