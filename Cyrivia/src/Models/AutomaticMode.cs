namespace Cyrivia.Models
{
	/// <summary>
	/// Common stored form of every automatic mode; the typed mode classes convert to and from it.
	/// </summary>
	public class AutomaticMode
	{
		public DeviceMode Mode { get; set; }

		/// <summary>
		/// Target value of the mode.
		/// For thermostat and temperature differential modes this is the target temperature.
		/// For the scheduled start mode it is the start time, for the scheduled stop mode the duration, both expressed in ticks.
		/// </summary>
		public double TargetValue { get; set; }

		/// <summary>
		/// Current value of the mode.
		/// For the scheduled start mode this is the fan speed.
		/// For the scheduled stop mode it is the start time expressed in ticks.
		/// </summary>
		public double CurrentValue { get; set; }

		public bool IsActive { get; set; }
	}
}
