/*
 * Code-behind for the temperature-difference panel view; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Cyrivia.HomeActiveModes.Views
{
    public partial class TempDiffView : ContentView
	{
		public TempDiffView ()
		{
			InitializeComponent ();
		}
	}
}
