using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlFilePath("Views/PowerTimers/PowerOffTimerSettings/PowerOffActivatedTimerSettingsView.xaml")]
    public partial class PowerOffActivatedTimerSettingsView : Xamarin.Forms.Grid
    {
        public PowerOffActivatedTimerSettingsView()
        {
            InitializeComponent();
        }
    }
}
