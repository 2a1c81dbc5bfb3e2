using Prism.Events;
namespace Cyrivia.Models
{
	/// <summary>
	/// Event triggered when the driver finds a favorite fan.
	/// </summary>
	public class DeviceFoundEvent : PubSubEvent<DeviceFound> { }
}
