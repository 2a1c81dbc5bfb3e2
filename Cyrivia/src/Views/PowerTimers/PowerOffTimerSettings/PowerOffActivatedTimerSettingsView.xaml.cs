/*
 * Code-behind for a Xamarin.Forms Grid whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace Cyrivia.Views
{
    public partial class PowerOffActivatedTimerSettingsView : Grid
    {
        public PowerOffActivatedTimerSettingsView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
