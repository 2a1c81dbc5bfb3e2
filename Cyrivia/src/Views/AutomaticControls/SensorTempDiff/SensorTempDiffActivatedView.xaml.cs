/*
 * Xamarin.Forms Grid whose contents come from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cyrivia.Common;

namespace Cyrivia.Views {
	public partial class SensorTempDiffActivatedView : Grid {
		public SensorTempDiffActivatedView () { 
			// Without this call, the XAML-declared children are never created.
			InitializeComponent (); 
            }
	}
}
