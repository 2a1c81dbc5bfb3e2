/*
 * Typed view of a thermostat mode whose temperature threshold is stored as the AutomaticMode's
 * TargetValue, both ways.
 */
namespace Cyrivia.Models
{
	public class ThermostatMode
	{
		public double TempThreshold { get; }

		public ThermostatMode(AutomaticMode mode) : this(mode.TargetValue)
		{
		}

		public ThermostatMode(double tempThreshold)
		{
			TempThreshold = tempThreshold;
		}

		public AutomaticMode ToAutomaticMode() => new AutomaticMode
		{
			Mode = DeviceMode.Thermostat,
			TargetValue = TempThreshold
		};
	}
}
