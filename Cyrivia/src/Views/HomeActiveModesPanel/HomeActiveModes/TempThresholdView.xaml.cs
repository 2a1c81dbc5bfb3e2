/*
 * Code-behind for the temperature-threshold panel view; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Cyrivia.HomeActiveModes.Views
{
    public partial class TempThresholdView : ContentView
	{
		public TempThresholdView ()
		{
			InitializeComponent ();
		}
	}
}
