/*
 * Typed view of a temperature differential mode kept in an AutomaticMode's TargetValue, converting
 * in both directions without other fields.
 */
namespace Cyrivia.Models
{
	public class TemperatureDifferentialMode
	{
		public double TempDiff { get; }

		public TemperatureDifferentialMode(AutomaticMode mode) : this(mode.TargetValue)
		{
		}

		public TemperatureDifferentialMode(double tempDiff)
		{
			TempDiff = tempDiff;
		}

		public AutomaticMode ToAutomaticMode() => new AutomaticMode
		{
			Mode = DeviceMode.TemperatureDifferential,
			TargetValue = TempDiff
		};
	}
}
