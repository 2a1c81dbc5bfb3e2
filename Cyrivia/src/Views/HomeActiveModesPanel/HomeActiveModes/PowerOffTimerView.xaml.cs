/*
 * Code-behind for a XAML view compiled at build time; it adds no behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.HomeActiveModes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOffTimerView : ContentView
    {
        public PowerOffTimerView()
        {
            // Builds the layout declared in the XAML.
            InitializeComponent();
        }
    }
}
