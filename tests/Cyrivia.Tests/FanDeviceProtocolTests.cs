/*
 * Unit tests that drive one FanDevice with raw byte frames and check the property names each
 * setter reports and the state it keeps. The Status, State and Sensor helpers build the three
 * frame shapes. The 19-byte status frame carries speed, oscillation, auto-mode and timer bytes,
 * and a later 6-byte state frame is read against the stored Status, so scheduled start and stop
 * modes only appear once a valid status has been set. Sensor frames are 10 bytes each: one per
 * sensor for the sensor list, or two back to back for sensors A and B.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrivia.Models;
using Xamarin.Forms;
using Xunit;

namespace Cyrivia.Tests
{
    public class FanDeviceProtocolTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this device: off,
        /// speed 1, no modes and no sensors. The speed-unchanged checks rely on that 1.
        /// </summary>
        readonly FanDevice _device = new FanDevice("C4:64:E3:00:00:01", "Fan", OnOff.Off, OnOff.Off, OscillationSpeed.Low, 0, 180,
            new FanDeviceSpeed(1), null, null, null, null, TempMode.Celsius, 0, DateTime.Now);

        /// <summary>
        /// Builds a 19-byte status frame that is zero except at the given indexes, so Status()
        /// alone is the all-clear frame.
        /// </summary>
        static byte[] Status(params (int Index, int Value)[] bytes)
        {
            var status = new byte[19];
            foreach (var (index, value) in bytes)
                status[index] = (byte)value;
            return status;
        }

        /// <summary>
        /// A state frame is the power byte, the mode byte and the seconds as a 4-byte int from
        /// BitConverter, 6 bytes in all.
        /// </summary>
        static byte[] State(int power, int mode, int seconds)
        {
            return new[] { (byte)power, (byte)mode }.Concat(BitConverter.GetBytes(seconds)).ToArray();
        }

        /// <summary>
        /// Temperature is sent in hundredths as a little-endian short; 21.5 becomes 2150, giving
        /// bytes 0x66 and 0x08, and -3.5 becomes -350 in two's complement.
        /// </summary>
        static byte[] Sensor(byte id, int rssi, int battery, double temperature)
        {
            short t = (short)Math.Round(temperature * 100);
            return new byte[] { id, 0xA0, 1, 2, 3, 4, (byte)rssi, (byte)battery, (byte)t, (byte)(t >> 8) };
        }

        /// <summary>
        /// Yields null when the device holds no active mode of that kind, which the Null asserts
        /// use.
        /// </summary>
        AutomaticMode Mode(DeviceMode mode) => _device.GetActiveMode(mode);

        [Fact]
        public void SetStatus_ReadsSpeedAndOscillation_ReportingOnlyChanges()
        {
            var status = Status((1, 9), (2, 1), (3, 3));

            Assert.Equal(new[] { "Speed", "Oscillation", "OscillationSpeed" }, _device.SetStatus(status));
            Assert.Equal(9, _device.Speed.Value);
            Assert.Equal(OnOff.On, _device.Oscillation);
            Assert.Equal(OscillationSpeed.High, _device.OscillationSpeed);
            // Feeding the same frame again changes nothing, so an empty list is expected.
            Assert.Empty(_device.SetStatus(status));
        }

        [Fact]
        public void SetStatus_AutoModeByte_SwitchesThermostatAndTempDiff_AndZeroClears()
        {
            _device.SetStatus(Status((12, 1), (13, 22)));
            Assert.Equal(22, Mode(DeviceMode.Thermostat).TargetValue);

            _device.SetStatus(Status((12, 1), (13, 24)));
            Assert.Equal(24, Mode(DeviceMode.Thermostat).TargetValue);

            _device.SetStatus(Status((12, 2), (13, 3)));
            // Mode byte 2 replaces the thermostat mode rather than adding a second mode beside it.
            Assert.Null(Mode(DeviceMode.Thermostat));
            Assert.Equal(3, Mode(DeviceMode.TemperatureDifferential).TargetValue);
            Assert.Equal(3, _device.TargetDelta);

            _device.SetStatus(Status((12, 1), (13, 20)));
            Assert.Null(Mode(DeviceMode.TemperatureDifferential));

            _device.SetStatus(Status());
            Assert.Empty(_device.ActiveModes);
        }

        [Fact]
        public void SetStatus_StopMinutes_AddAnIdleStopMode_AndZeroClearsIt()
        {
            // Stop minutes are a little-endian pair at indexes 17 and 18: 0x2C + 0x01 * 256 = 300
            // minutes.
            _device.SetStatus(Status((17, 0x2C), (18, 0x01)));
            var stop = _device.GetScheduledStopMode();
            Assert.Equal(TimeSpan.FromMinutes(300), stop.StopIn);
            Assert.False(stop.IsActive);

            _device.SetStatus(Status());
            Assert.Null(Mode(DeviceMode.ScheduledStop));
        }

        [Fact]
        public void SetStatus_StartMinutes_NeverAddAStartMode_AndZeroClearsIt()
        {
            _device.SetStatus(Status((15, 30)));
            Assert.Null(Mode(DeviceMode.ScheduledStart));

            // Status cannot create a start mode, so one is added by hand to show that a zero start
            // byte still removes it.
            _device.ActiveModes.Add(new ScheduledStartMode(DateTime.Now.AddHours(1), 5).ToAutomaticMode());
            _device.SetStatus(Status());
            Assert.Null(Mode(DeviceMode.ScheduledStart));
        }

        [Fact]
        public void SetStatus_RejectsWrongLength()
        {
            Assert.Empty(_device.SetStatus(null));
            Assert.Empty(_device.SetStatus(new byte[18]));
            // Speed is still the fixture's 1, so neither rejected frame was partly applied.
            Assert.Equal(1, _device.Speed.Value);
        }

        [Fact]
        public void SetState_ReadsPower()
        {
            Assert.Equal(new[] { "Power" }, _device.SetState(State(1, 0, 0)));
            Assert.Equal(OnOff.On, _device.Power);
        }

        [Fact]
        public void SetState_StartCountdown_AddsStartModeOnWholeMinuteWithCurrentSpeed_Once()
        {
            _device.SetStatus(Status((1, 7), (15, 2)));
            var before = DateTime.Now;

            Assert.Equal(new[] { "ActiveModes" }, _device.SetState(State(0, 1, 90)));
            var start = _device.GetScheduledStartMode();
            Assert.Equal(0, start.Time.Second);
            // The start lands on a whole minute at least 90 s ahead, so it may be up to a minute
            // later; the extra second covers time passing during the call.
            Assert.InRange(start.Time, before.AddSeconds(90), before.AddSeconds(151));
            Assert.Equal(7, start.Speed.Value);
            Assert.Empty(_device.SetState(State(0, 1, 30)));
        }

        [Fact]
        public void SetState_StopCountdown_StartsTheIdleStopMode_ThenResyncsOnlyBeyondTwoSeconds()
        {
            _device.SetStatus(Status((17, 10)));

            Assert.Equal(new[] { "ActiveModes" }, _device.SetState(State(0, 2, 600)));
            Assert.True(_device.GetScheduledStopMode().IsActive);
            // The two-second low bound leaves room for time passing between the call and the
            // check.
            Assert.InRange(_device.GetScheduledStopMode().GetRemainingTime().TotalSeconds, 598, 600);

            Assert.Equal(new[] { "ActiveModes" }, _device.SetState(State(0, 2, 300)));
            Assert.InRange(_device.GetScheduledStopMode().GetRemainingTime().TotalSeconds, 298, 300);
            // 299 s is within two seconds of the 300 s already held, so no resync is reported.
            Assert.Empty(_device.SetState(State(0, 2, 299)));
        }

        [Fact]
        public void SetState_StopCountdown_AddsUnknownModeOnlyWhenStatusHasStopMinutes()
        {
            // Status is assigned directly rather than through SetStatus, so no idle stop mode
            // exists yet and only SetState could add one.
            _device.Status = Status();
            Assert.Empty(_device.SetState(State(0, 2, 600)));

            _device.Status = Status((17, 10));
            _device.SetState(State(0, 2, 600));
            Assert.Equal(TimeSpan.FromSeconds(600), _device.GetScheduledStopMode().StopIn);
        }

        [Fact]
        public void SetState_ScheduledModes_WithoutAValidStatus_AddNoMode()
        {
            Assert.Empty(_device.SetState(State(0, 1, 90)));
            // A wrong-length status also leaves Status null, not just unread.
            _device.SetStatus(new byte[18]);
            Assert.Null(_device.Status);
            Assert.Empty(_device.SetState(State(0, 2, 600)));
        }

        [Fact]
        public void SetState_RejectsWrongLengthPowerOrModeValue_AndZeroTime()
        {
            _device.SetStatus(Status((17, 10)));

            Assert.Empty(_device.SetState(new byte[5]));
            // Power 2 and mode 3 are outside the accepted values; zero seconds is refused as well.
            Assert.Empty(_device.SetState(State(2, 0, 0)));
            Assert.Empty(_device.SetState(State(0, 3, 600)));
            Assert.Empty(_device.SetState(State(0, 2, 0)));
            // The idle stop mode from the status survives all four rejected frames.
            Assert.False(_device.GetScheduledStopMode().IsActive);
        }

        [Fact]
        public void AddUpdateTemperatureSensor_AddsThenUpdatesTheSensorWithTheSameName()
        {
            Assert.Equal(new[] { "TempSensors" }, _device.AddUpdateTemperatureSensor(Sensor(1, 60, 80, 21.5)));
            _device.AddUpdateTemperatureSensor(Sensor(1, 0, 70, -3.5));

            var sensor = Assert.Single(_device.TempSensors);
            Assert.Equal("W Sensor A001", sensor.Name);
            Assert.Equal((0, 70, -3.5), (sensor.Rssi, sensor.BatteryLevel, sensor.CurrentTemperature));
        }

        [Fact]
        public void AddUpdateTemperatureSensor_RejectsWrongLengthAndBatteryAbove100()
        {
            Assert.Empty(_device.AddUpdateTemperatureSensor(new byte[9]));
            Assert.Empty(_device.AddUpdateTemperatureSensor(Sensor(1, 60, 101, 20)));
            Assert.Empty(_device.TempSensors);
        }

        [Fact]
        public void UpdateDeviceSensors_SetsSensorsAAndB_AndAZeroAddressClearsOne()
        {
            Assert.Equal(new[] { "TempSensorA", "TempSensorB" }, _device.UpdateDeviceSensors(Sensor(1, 60, 80, 21).Concat(Sensor(2, 50, 90, 25)).ToArray()));
            Assert.Equal((21.0, 25.0), (_device.TempSensorA.CurrentTemperature, _device.TempSensorB.CurrentTemperature));

            // Ten zero bytes in B's slot clear sensor B and leave A in place.
            _device.UpdateDeviceSensors(Sensor(1, 60, 80, 21).Concat(new byte[10]).ToArray());
            Assert.NotNull(_device.TempSensorA);
            Assert.Null(_device.TempSensorB);
        }

        [Fact]
        public void UpdateDeviceSensors_ReportsASensorLostOnceWhenItsRssiDropsToZero()
        {
            var lost = new List<TemperatureSensor>();
            // MessagingCenter is static and shared, so the handler keeps only messages from this
            // test's device.
            MessagingCenter.Subscribe<FanDevice, TemperatureSensor>(this, "lost_tempsensor", (d, s) => { if (d == _device) lost.Add(s); });
            byte[] Sensors(int rssi) => Sensor(1, rssi, 80, 21).Concat(Sensor(2, rssi, 80, 25)).ToArray();

            _device.UpdateDeviceSensors(Sensors(60));
            _device.UpdateDeviceSensors(Sensors(0));
            _device.UpdateDeviceSensors(Sensors(0));
            _device.UpdateDeviceSensors(Sensors(60));
            // Unsubscribing keeps the handler from collecting messages in later tests.
            MessagingCenter.Unsubscribe<FanDevice, TemperatureSensor>(this, "lost_tempsensor");

            // Each sensor is reported once, although its RSSI read zero in two frames in a row.
            Assert.Equal(new[] { "W Sensor A001", "W Sensor A002" }, lost.Select(s => s.Name));
            Assert.Equal(60, _device.TempSensorA.Rssi);
        }

        [Fact]
        public void UpdateDeviceSensors_RejectsWrongLength()
        {
            Assert.Empty(_device.UpdateDeviceSensors(new byte[19]));
        }
    }
}
