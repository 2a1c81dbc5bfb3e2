using Prism.Events;
namespace Cyrivia.Models
{
	/// <summary>
	/// Event triggered when any fav device state changes.
	/// </summary>
	public class DeviceChangedEvent : PubSubEvent<DeviceEventArgs> { }
}
