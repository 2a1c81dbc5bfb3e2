/*
 * Grid-based view whose layout comes wholly from its XAML.
 */
using Cyrivia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Cyrivia.Views
{
    public partial class PowerOnActivatedTimerSettingsView : Grid
    {
        public PowerOnActivatedTimerSettingsView()
        {
            // Builds the XAML-declared children before anything uses them.
            InitializeComponent ();
        }
    }
}
