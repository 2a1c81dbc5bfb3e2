/*
 * Holds the app-side model of one fan and merges raw byte packets from the device into it.
 * SetStatus, SetState, AddUpdateTemperatureSensor and UpdateDeviceSensors each check a packet's
 * length, copy the fields that differ into properties, and return the names of what changed so a
 * caller can publish them. Automatic modes are kept as generic AutomaticMode entries in
 * ActiveModes, and the Get...Mode methods turn them into typed views. SetState reads the scheduled
 * start and stop times from the last packet stored by SetStatus, so it only adds a scheduled mode
 * once a status packet has arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Threading;
using Xamarin.Forms;

namespace Cyrivia.Models
{
	public class FanDevice
	{
		public const string FirmwarePackage = "v0.16";

		#region Favorites Fields

		public string DeviceId { get; }

		public string Name { get; set; }

		/// <summary>
		/// Runtime-only state, like the sensors, modes, native object and raw status below, is
		/// skipped by Newtonsoft.Json when the device is serialized.
		/// </summary>
		[JsonIgnore]
		public ConnectionState ConnectionState { get; private set; }

		public bool IsConnected => ConnectionState == ConnectionState.Connected;

		public bool IsConnectedAndPoweredOn => ConnectionState == ConnectionState.Connected && Power == OnOff.On;

		public void SetConnectionState(ConnectionState connectionState)
		{
			if (ConnectionState != connectionState)
			{
				ConnectionState = connectionState;
			}
		}

		#endregion

		#region Network Fields

		public OnOff Power { get; set; }

		public OnOff Oscillation { get; set; }

		public int OscillationStartAngle { get; set; }

		public int OscillationStopAngle { get; set; }

		public OscillationSpeed OscillationSpeed { get; set; }

		/// <summary>
		/// Shared mutable instance: SetStatus changes its Value in place rather than replacing it,
		/// so it must be non-null before SetStatus runs.
		/// </summary>
		public FanDeviceSpeed Speed { get; internal set; }

		internal void SetSpeed(FanDeviceSpeed speed)
		{
			Speed = speed;
		}

		/// <summary>
		/// Starts as an observable collection, but the public constructor replaces it with the
		/// given list.
		/// </summary>
		[JsonIgnore]
		public IList<TemperatureSensor> TempSensors { get; } = new System.Collections.ObjectModel.ObservableCollection<TemperatureSensor>();

		[JsonIgnore]
		public TemperatureSensor TempSensorA { get; set; }

		[JsonIgnore]
		public TemperatureSensor TempSensorB { get; set; }

		[JsonIgnore]
		public IList<AutomaticMode> ActiveModes { get; } = new List<AutomaticMode>(0);

		public TempMode TempMode { get; set; }

		public int TargetDelta { get; set; }

		/// <summary>
		/// Set only by the public constructor.
		/// </summary>
		public DateTime LastUpdated { get; }

		/// <summary>
		/// Returns null when no entry has that mode or the list is null.
		/// </summary>
		public AutomaticMode GetActiveMode(DeviceMode deviceMode) => ActiveModes?.FirstOrDefault(m => m.Mode == deviceMode);

		/// <summary>
		/// Each typed getter builds a fresh view over the stored entry, so the view reflects the
		/// entry at call time and later changes to the entry don't reach an earlier view.
		/// </summary>
		public ScheduledStopMode GetScheduledStopMode()
		{
			AutomaticMode mode = GetActiveMode(DeviceMode.ScheduledStop);
			return mode == null ? null : new ScheduledStopMode(mode);
		}

		public ScheduledStartMode GetScheduledStartMode()
		{
			AutomaticMode mode = GetActiveMode(DeviceMode.ScheduledStart);
			return mode == null ? null : new ScheduledStartMode(mode);
		}

		public ThermostatMode GetThermostatMode()
		{
			AutomaticMode mode = GetActiveMode(DeviceMode.Thermostat);
			return mode == null ? null : new ThermostatMode(mode);
		}

		public TemperatureDifferentialMode GetTemperatureDifferentialMode()
		{
			AutomaticMode mode = GetActiveMode(DeviceMode.TemperatureDifferential);
			return mode == null ? null : new TemperatureDifferentialMode(mode);
		}

		public bool HasActiveMode(DeviceMode deviceMode) => ActiveModes?.Any(m => m.Mode == deviceMode) ?? false;

		public void RemoveSensors()
		{
			TempSensorA = null;
			TempSensorB = null;
		}

		#endregion

		/// <summary>
		/// Leaves Speed null and records the calling thread in _uiThread, which the public
		/// constructor does not set.
		/// </summary>
		private FanDevice()
		{
			_uiThread = Thread.CurrentThread;
		}

		public FanDevice(
			string deviceId,
			string name,
			OnOff power,
			OnOff oscillation,
			OscillationSpeed oscillationSpeed,
			int oscillationStartAngle,
			int oscillationStopAngle,
			FanDeviceSpeed speed,
			IList<TemperatureSensor> tempSensors,
			TemperatureSensor tempSensorA,
			TemperatureSensor tempSensorB,
			IList<AutomaticMode> activeModes,
			TempMode tempMode,
			int targetDelta,
			DateTime lastUpdated)
		{
			DeviceId = deviceId;
			Name = name;
			ConnectionState = ConnectionState.Disconnected;

			Power = power;
			Oscillation = oscillation;
			OscillationSpeed = oscillationSpeed;
			OscillationStartAngle = oscillationStartAngle;
			OscillationStopAngle = oscillationStopAngle;
			Speed = speed;

			// A null list falls back to an empty plain List, not the observable collection from
			// the initializer.
			TempSensors = tempSensors ?? new List<TemperatureSensor>();
			TempSensorA = tempSensorA;
			TempSensorB = tempSensorB;

			// A null list keeps the empty default list.
			ActiveModes = activeModes ?? ActiveModes;
			TempMode = tempMode;
			TargetDelta = targetDelta;
			LastUpdated = lastUpdated;
		}

		[JsonIgnore]
		public object NativeObject { get; set; }

		[JsonIgnore]
		public byte[] Status { get; set; }

		public string FirmwareRevision { get; set; }
		public Thread _uiThread;

		/// <summary>
		/// Expects a 19-byte status packet; any other length, or null, returns no names and leaves
		/// Status unchanged. A name can appear more than once, e.g. when both temperature modes are
		/// removed in one call.
		/// </summary>
		public List<string> SetStatus(byte[] status)
		{
			List<string> properties = new List<string>();

			if (status == null || status.Length != 19)
				return properties;
			Status = status;

			// Byte 1 is the fan speed; the assignment goes through FanDeviceSpeed's clamping, so a
			// byte of 20 is stored as 15.
			int speed = status[1];
			if (speed != (int)Speed.Value)
			{
				Speed.Value = speed;
				properties.Add(nameof(Speed));
			}

			OnOff oscillation = (OnOff)status[2];
			if (Oscillation != oscillation)
			{
				Oscillation = oscillation;
				properties.Add(nameof(Oscillation));
			}

			OscillationSpeed oscillationSpeed = (OscillationSpeed)status[3];
			if (OscillationSpeed != oscillationSpeed)
			{
				OscillationSpeed = oscillationSpeed;
				properties.Add(nameof(OscillationSpeed));
			}

			AutomaticMode thermostatMode = ActiveModes?.Where(m => m.Mode == DeviceMode.Thermostat).FirstOrDefault();
			AutomaticMode tempDiffMode = ActiveModes?.Where(m => m.Mode == DeviceMode.TemperatureDifferential).FirstOrDefault();
			// Byte 12 picks the temperature mode and byte 13 carries its value; the two
			// temperature modes exclude each other, so switching to one removes the other. Other
			// values of byte 12 leave both untouched.
			switch (status[12])
			{
				case 0: // None
					if (thermostatMode != null)
					{
						ActiveModes.Remove(thermostatMode);
						properties.Add(nameof(ActiveModes));
					}
					if (tempDiffMode != null)
					{
						ActiveModes.Remove(tempDiffMode);
						properties.Add(nameof(ActiveModes));
					}
					break;
				case 1: // Thermostat
					if (tempDiffMode != null)
					{
						ActiveModes.Remove(tempDiffMode);
					}
					if (thermostatMode == null)
					{
						ActiveModes.Add(new ThermostatMode(status[13]).ToAutomaticMode());
						properties.Add(nameof(ActiveModes));
					}
					else if (thermostatMode.TargetValue != status[13])
					{
						thermostatMode.TargetValue = status[13];
						properties.Add(nameof(ActiveModes));
					}
					break;
				case 2: // Temp Diff
					if (thermostatMode != null)
					{
						ActiveModes.Remove(thermostatMode);
					}
					if (tempDiffMode == null)
					{
						ActiveModes.Add(new TemperatureDifferentialMode(status[13]).ToAutomaticMode());
						properties.Add(nameof(ActiveModes));
					}
					else if (tempDiffMode.TargetValue != status[13])
					{
						tempDiffMode.TargetValue = status[13];
						properties.Add(nameof(ActiveModes));
					}
					// In differential mode byte 13 is also mirrored into TargetDelta, without
					// adding a name.
					if (TargetDelta != status[13])
					{
						TargetDelta = status[13];
					}
					break;
			}

			// Bytes 15 and 16 form a little-endian 16-bit value: 0x1E, 0x00 gives 30. Zero removes
			// a known scheduled start; a nonzero value adds nothing here, since SetState builds
			// that entry.
			int scheduledStartTime = status[16] << 8 | status[15];
			AutomaticMode scheduledStartMode = ActiveModes?.Where(m => m.Mode == DeviceMode.ScheduledStart).FirstOrDefault();
			if (scheduledStartTime == 0 && scheduledStartMode != null) // Scheduled start never active.
			{
				ActiveModes.Remove(scheduledStartMode);
				properties.Add(nameof(ActiveModes));
			}

			// Same little-endian layout for the scheduled stop, read as minutes: 0x3C, 0x00 means
			// a 60-minute stop.
			int scheduledStopTime = status[18] << 8 | status[17];
			AutomaticMode scheduledStopMode = ActiveModes?.Where(m => m.Mode == DeviceMode.ScheduledStop).FirstOrDefault();
			if (scheduledStopTime == 0) // Scheduled stop not active and never will be.
			{
				if (scheduledStopMode != null) // It was active before.
				{
					ActiveModes.Remove(scheduledStopMode);
					properties.Add(nameof(ActiveModes));
				}
			}
			else
			{
				if (scheduledStopMode == null) // Mode not found but the device indicates that it's active.
				{
					// The new entry is inactive and starts now; SetState later activates it and
					// sets the exact seconds.
					ActiveModes.Add(new ScheduledStopMode(TimeSpan.FromMinutes(scheduledStopTime), DateTime.Now, false).ToAutomaticMode());
					properties.Add(nameof(ActiveModes));
				}
			}

			return properties;
		}

		/// <summary>
		/// Expects a 6-byte state packet. Byte 0 is power (0 or 1) and byte 1 the scheduled mode (0
		/// to 2); a value outside these rejects the whole packet, power included.
		/// </summary>
		public List<string> SetState(byte[] state)
		{
			List<string> properties = new List<string>();
			if (state == null || state.Length != 6)
				return properties;

			if (state[0] > 1 || state[1] > 2)
				return properties;

			OnOff power = (OnOff)state[0];
			if (Power != power)
			{
				Power = power;
				properties.Add(nameof(Power));
			}

			// Bytes 2 to 5 are a little-endian 32-bit count of seconds, e.g. 0x78, 0, 0, 0 is 120
			// seconds.
			int time = state[5] << 24 | state[4] << 16 | state[3] << 8 | state[2];
			if (state[1] > 0 && time > 0) // Scheduled mode active.
			{
				DeviceMode deviceMode = (DeviceMode)state[1];
				switch (deviceMode)
				{
					case DeviceMode.ScheduledStart:
						// Example: 120 s from 12:00:40 gives 12:02:40, which the next step moves
						// up to 12:03:00.
						DateTime startTime = DateTime.Now.AddSeconds(time);
						if (startTime.Second > 0) // Rounding up to whole minute. Fans don't support seconds.
						{
							startTime = startTime.AddSeconds(60 - startTime.Second);
						}
						var startMode = new ScheduledStartMode(startTime, Speed);
						// Adds the start mode only when none is known and the last status packet
						// shows a nonzero start; with no stored Status this reads 0 and nothing is
						// added. The mode takes the current Speed instance.
						var scheduleStartTime = Status == null ? 0 : Status[16] << 8 | Status[15];
						AutomaticMode knownStartMode = ActiveModes?.Where(m => m.Mode == DeviceMode.ScheduledStart).FirstOrDefault();
						if (knownStartMode == null && scheduleStartTime > 0) // Unknown state.
						{
							ActiveModes.Add(startMode.ToAutomaticMode());
							properties.Add(nameof(ActiveModes));
						}
						break;
					case DeviceMode.ScheduledStop:
						var scheduledStopTime = Status == null ? 0 : Status[18] << 8 | Status[17];
						var stopMode = new ScheduledStopMode(TimeSpan.FromSeconds(time), DateTime.Now, false);
						AutomaticMode knownStopMode = ActiveModes?.Where(m => m.Mode == DeviceMode.ScheduledStop).FirstOrDefault();
						// Three cases: an unknown mode is added inactive if the last status shows
						// a stop time; a known but inactive mode starts its countdown from now; a
						// running one is resynced only when its remaining time differs from the
						// device's by more than 2 seconds.
						if (knownStopMode == null)
						{
							if (scheduledStopTime > 0) // Unknown state. Dialog for stopping time has been confirmed.
							{
								ActiveModes.Add(stopMode.ToAutomaticMode());
								properties.Add(nameof(ActiveModes));
							}
						}
						else if (!knownStopMode.IsActive) // Wasn't yet running.
						{
							knownStopMode.IsActive = true; // Start countdown on the FanDeviceDetailPage.
							knownStopMode.CurrentValue = DateTime.Now.Ticks;
							knownStopMode.TargetValue = TimeSpan.FromSeconds(time).Ticks;
							properties.Add(nameof(ActiveModes));
						}
						else if (Math.Abs(GetScheduledStopMode().GetRemainingTime().TotalSeconds - time) > 2)// Already be running.
						{   // If the remaining time on the fan device is equal to the estimated remaining time, leave the value stored in the app.
							knownStopMode.CurrentValue = DateTime.Now.Ticks;
							knownStopMode.TargetValue = TimeSpan.FromSeconds(time).Ticks;
							properties.Add(nameof(ActiveModes));
						}
						break;
				}
			}
			return properties;
		}

		/// <summary>
		/// Adds or refreshes one external sensor from a 10-byte packet; a battery level above 100
		/// marks the packet as not a sensor. Sensors are matched by Name, a match is updated in
		/// place, otherwise the parsed sensor is appended. TempSensors is reported for every
		/// accepted packet, even if nothing changed.
		/// </summary>
		public List<string> AddUpdateTemperatureSensor(byte[] sensorData)
		{
			List<string> properties = new List<string>();
			if (sensorData == null || sensorData.Length != 10)
				return properties;

			TemperatureSensor sensor = TemperatureSensor.GetSensor(sensorData);
			if (sensor.BatteryLevel > 100) // Not a valid sensor.
				return properties;

			TemperatureSensor existingSensor = TempSensors?.Where(s => s.Name == sensor.Name).FirstOrDefault();
			if (existingSensor != null)
			{
				existingSensor.BatteryLevel = sensor.BatteryLevel;
				existingSensor.Rssi = sensor.Rssi;
				existingSensor.CurrentTemperature = sensor.CurrentTemperature;
			}
			else
			{
				TempSensors.Add(sensor);
			}
			properties.Add(nameof(TempSensors));

			return properties;
		}

		/// <summary>
		/// Updates the two device's sensors.
		/// </summary>
		/// <param name="sensorData">The data containing both temperature values.</param>
		public List<string> UpdateDeviceSensors(byte[] sensorData)
		{
			// Both slots get new sensor objects on every accepted packet; a slot whose parsed
			// sensor is not valid is cleared.
			List<string> properties = new List<string>();
			if (sensorData == null || sensorData.Length != 20)
				return properties;

			var tempSensors = TemperatureSensor.ParseSensorCharacteristic(sensorData);
			if (tempSensors == null)
				return properties;

			var sensorA = tempSensors.Item1;
			if (!sensorA.IsValid())
			{
				TempSensorA = null;
			}
			else
			{
				// A sensor counts as lost when the previous reading had a nonzero RSSI and the new
				// one has zero; the message carries the newly stored sensor.
				bool lost = TempSensorA != null && TempSensorA.Rssi != 0 && sensorA.Rssi == 0;
				TempSensorA = sensorA;
				if (lost)
				{
					MessagingCenter.Instance.Send<FanDevice, TemperatureSensor>(this, "lost_tempsensor", TempSensorA);
				}
			}

			var sensorB = tempSensors.Item2;
			if (!sensorB.IsValid())
			{
				TempSensorB = null;
			}
			else
			{
				bool lost = TempSensorB != null && TempSensorB.Rssi != 0 && sensorB.Rssi == 0;
				TempSensorB = sensorB;
				if (lost)
				{
					MessagingCenter.Instance.Send<FanDevice, TemperatureSensor>(this, "lost_tempsensor", TempSensorB);
				}
			}

			// Both names are reported whenever parsing succeeds, changed or not.
			properties.AddRange(new List<string>() { nameof(TempSensorA), nameof(TempSensorB) });

			return properties;
		}
	}
}
