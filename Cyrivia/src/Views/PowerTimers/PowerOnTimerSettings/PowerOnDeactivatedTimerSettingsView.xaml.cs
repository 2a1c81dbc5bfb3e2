using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOnDeactivatedTimerSettingsView : Grid
    {
        public PowerOnDeactivatedTimerSettingsView()
        {
            InitializeComponent();
        }

        void SpeedHighBtn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(15);
        }

        void SpeedMed_btn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(7);
        }

        void SpeedLowBtn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(1);
        }

        void SetSpeed(double speed)
        {
            ((ViewModels.PowerOnDeactivatedTimerSettingsViewModel)BindingContext).SpeedToSchedule = speed;
        }
    }
}
