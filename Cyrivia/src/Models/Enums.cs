/*
 * Enumerations used by the models; where numbers are given, they fix each member's integer value.
 */
namespace Cyrivia.Models
{
	public enum OnOff { Off = 0, On = 1 }

	public enum OscillationSpeed { Low = 1, Medium = 2, High = 3 }

	public enum ConnectionState { Disconnected, Connected }

	public enum TempMode { Celsius = 0, Fahrenheit = 1 }

	public enum DeviceMode { ScheduledStart = 1, ScheduledStop = 2, Thermostat = 3, TemperatureDifferential = 4 }
}
