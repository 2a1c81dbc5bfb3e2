/*
 * A Grid with no logic of its own; the constructor only loads its compiled XAML layout.
 */
using Cyrivia.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorTempThresholdActivatedView : Grid
    {
        public SensorTempThresholdActivatedView()
        {
            InitializeComponent();
        }
    }
}
