/*
 * Pairs a found device's id with its name.
 */
namespace Cyrivia.Models
{
	public class DeviceFound
	{
		public string DeviceId { get; set; }

		public string Name { get; set; }
	}
}
