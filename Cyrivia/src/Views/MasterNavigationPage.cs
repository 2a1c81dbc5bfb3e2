/*
 * A NavigationPage subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Cyrivia.Views
{
	class MasterNavigationPage : NavigationPage
	{
	}
}
