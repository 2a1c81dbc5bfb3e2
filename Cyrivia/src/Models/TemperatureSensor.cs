/*
 * Parses sensor readings from raw byte arrays. Each 10-byte record holds 6 address bytes, an RSSI
 * byte, a battery byte and a little-endian signed 16-bit temperature divided by 100. GetSensor
 * reads one record, and ParseSensorCharacteristic reads two back-to-back records from a 20-byte
 * buffer. Equality and hashing use only the address, so two readings from the same address compare
 * equal whatever their values. Static fields hold a fixed temperature range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrivia.Models
{
    public class TemperatureSensor : IEquatable<TemperatureSensor>
    {
        public static TemperatureSensor GetSensor(byte[] data)
        {
            var result = new TemperatureSensor();

            // The array needs at least 10 bytes; a shorter one throws when data[6] or later is
            // read.
            result.Address = data.Take(6).ToArray();
            // The name shows address bytes 1 then 0 in hex, e.g. Address[0]=0x34 and
            // Address[1]=0x12 give "W Sensor 1234".
            result.Name = $"W Sensor {result.Address[1].ToString("X2")}{result.Address[0].ToString("X2")}";

            result.Rssi = data[6];
            result.BatteryLevel = data[7];
            // Byte 9 is the high byte, and the short cast keeps the sign: 0x09,0x1A gives 2330 →
            // 23.3, while 0xFF,0x38 gives -200 → -2.0.
            result.CurrentTemperature = Math.Round((short)((data[9] << 8) | data[8]) / 100.0, 1);
            
            return result;
        }

        public bool IsValid()
        {
            // The six address bytes are ORed together, so any non-zero byte makes this true.
            return (Address[0] | Address[1] | Address[2] | Address[3] | Address[4] | Address[5]) != 0;
        }

        public static Tuple<TemperatureSensor, TemperatureSensor> ParseSensorCharacteristic(byte[] data)
        {
            // Any length other than exactly 20 returns null rather than a pair.
            if (data.Length != 20)
                return null;

            var sensorA = new TemperatureSensor();

            sensorA.Address = data.Take(6).ToArray();
            sensorA.Name = $"W Sensor {sensorA.Address[1].ToString("X2")}{sensorA.Address[0].ToString("X2")}";

            sensorA.Rssi = data[6];
            sensorA.BatteryLevel = data[7];
            sensorA.CurrentTemperature = Math.Round((short)((data[9] << 8) | data[8]) / 100.0, 1);

            var sensorB = new TemperatureSensor();

            // The second record starts at offset 10 and uses bytes 16–19 for RSSI, battery and
            // temperature, mirroring bytes 6–9 of the first.
            sensorB.Address = data.Skip(10).Take(6).ToArray();
            sensorB.Name = $"W Sensor {sensorB.Address[1].ToString("X2")}{sensorB.Address[0].ToString("X2")}";

            sensorB.Rssi = data[16];
            sensorB.BatteryLevel = data[17];
            sensorB.CurrentTemperature = Math.Round((short)((data[19] << 8) | data[18]) / 100.0, 1);

            return new Tuple<TemperatureSensor, TemperatureSensor>(sensorA, sensorB);
        }

        internal TemperatureSensor()
        {
            Address = new byte[6];
        }

        public TemperatureSensor(string name, double currTemp)
        {
            Name = name;
            Address = new byte[6];
            CurrentTemperature = currTemp;
        }

        public string Name { get; private set; }

        public double CurrentTemperature { get; set; }

        public int BatteryLevel { get; set; }

        public byte[] Address { get; set; }

        public int Rssi { get; set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as TemperatureSensor);
        }

        public bool Equals(TemperatureSensor other)
        {
            return other != null &&
                   Address.SequenceEqual(other.Address);
        }

        public override int GetHashCode()
        {
            // Folds the address bytes in order with integer arithmetic that wraps on overflow, so
            // equal addresses always give equal hashes, matching Equals.
            return Address.Aggregate(539060726, (hash, b) => hash * -1521134295 + b);
        }

        public static double MinTemperature = 15.0;
        public static double MaxTemperature = 27.0;
        /// <summary>
        /// These are computed once from the initial values; reassigning MinTemperature or
        /// MaxTemperature later does not update them.
        /// </summary>
        public static int MinTemperatureInt = (int)MinTemperature;
        public static int MaxTemperatureInt = (int)MaxTemperature;
    }
}
