/*
 * Chooses DisconnectedTemplate for Disconnected FanDevice items, and ConnectedTemplate for every
 * other connection state.
 */
using Cyrivia.Models;
using Xamarin.Forms;

namespace Cyrivia.Views
{
	class DeviceItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ConnectedTemplate { get; set; }
		public DataTemplate DisconnectedTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Items must be FanDevice instances, because the cast is unchecked.
			if (((FanDevice)item).ConnectionState == ConnectionState.Disconnected)
				return DisconnectedTemplate;

			return ConnectedTemplate;
		}
	}
}
