/*
 * Carries a device id and the names of its changed properties, as the DeviceChangedEvent payload.
 */
using System;
using System.Collections.Generic;
namespace Cyrivia.Models
{
	public class DeviceEventArgs : EventArgs
	{
		public string DeviceId { get; }
		public IList<string> Properties { get; }

		public DeviceEventArgs(string deviceId, IList<string> properties)
		{
			DeviceId = deviceId;
			Properties = properties;
		}
	}
}
