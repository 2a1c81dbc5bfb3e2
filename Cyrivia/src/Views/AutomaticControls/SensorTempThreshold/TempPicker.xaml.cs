/*
 * Code-behind for a XAML-compiled content view; the constructor just loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TempPicker : ContentView
    {
        public TempPicker()
        {
            InitializeComponent();
        }
    }
}
