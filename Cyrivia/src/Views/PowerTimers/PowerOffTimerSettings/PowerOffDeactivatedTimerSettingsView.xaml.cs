using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Cyrivia.Controls;
using Cyrivia.Utility;


namespace Cyrivia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PowerOffDeactivatedTimerSettingsView : Grid
	{
		public PowerOffDeactivatedTimerSettingsView ()
		{
			InitializeComponent ();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
		}

		/// <summary>
		/// Handles a change of the slider value.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="newValue">New value.</param>
		void _sliderView_ValueChanged(object sender, double newValue)
		{
			// Clamp slider from being 0
			if( newValue < 1.0 )
			{
				// The rest of this handler still reads the unclamped newValue.
				_sliderView.Value = 1.0;
			}

			// Toggle the visibility of the line view based on the value
			var timerThumbLineView = ( ( SliderView )sender ).GetTemplatedView( "_timerThumbLine" );
			if( timerThumbLineView != null )
			{
				// The line is shown for every value below Max and hidden only when the slider
				// reaches Max.
				timerThumbLineView.IsVisible = ( newValue < _sliderView.Max );
			}
		}
	}
}
