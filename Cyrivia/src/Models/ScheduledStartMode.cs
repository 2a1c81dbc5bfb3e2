/*
 * Typed view of a scheduled start: TargetValue holds the start time as local ticks and
 * CurrentValue the fan speed, and ToAutomaticMode writes both back the same way.
 */
using System;
namespace Cyrivia.Models
{
	public class ScheduledStartMode
	{
		public DateTime Time { get; }
		public FanDeviceSpeed Speed { get; }

		public ScheduledStartMode(AutomaticMode mode) : this(new DateTime((long)mode.TargetValue, DateTimeKind.Local), new FanDeviceSpeed(mode.CurrentValue))
		{
		}

		public ScheduledStartMode(DateTime time, FanDeviceSpeed speed)
		{
			Time = time;
			Speed = speed;
		}

		public AutomaticMode ToAutomaticMode() => new AutomaticMode
		{
			Mode = DeviceMode.ScheduledStart,
			TargetValue = Time.Ticks,
			CurrentValue = Speed.Value
		};
	}
}
