/*
 * Typed view of a scheduled stop: TargetValue holds the duration in ticks, CurrentValue the local
 * start time in ticks, and IsActive whether the countdown runs.
 */
using System;
namespace Cyrivia.Models
{
	public class ScheduledStopMode
	{
		public TimeSpan StopIn { get; }
		public DateTime StartTime { get; }
		public bool IsActive { get; }

		public ScheduledStopMode(AutomaticMode mode) : this(TimeSpan.FromTicks((long)mode.TargetValue), new DateTime((long)mode.CurrentValue, DateTimeKind.Local), mode.IsActive)
		{
		}

		public ScheduledStopMode(TimeSpan stopIn, DateTime startDateTime, bool isActive)
		{
			StopIn = stopIn;
			StartTime = startDateTime;
			IsActive = isActive;
		}

		public AutomaticMode ToAutomaticMode() => new AutomaticMode
		{
			Mode = DeviceMode.ScheduledStop,
			TargetValue = StopIn.Ticks,
			CurrentValue = StartTime.Ticks,
			IsActive = IsActive
		};

		public TimeSpan GetRemainingTime()
		{
			// Return full time if the timer has not started.
			if (!IsActive)
			{
				return StopIn;
			}

			// Example: started at 10:00 with 30 minutes, at 10:20 this gives 10 minutes; past
			// 10:30 it is clamped to zero.
			TimeSpan remainingTime = StartTime + StopIn - DateTime.Now;
			if (remainingTime < TimeSpan.Zero)
			{
				remainingTime = TimeSpan.Zero;
			}

			return remainingTime;
		}
	}
}
