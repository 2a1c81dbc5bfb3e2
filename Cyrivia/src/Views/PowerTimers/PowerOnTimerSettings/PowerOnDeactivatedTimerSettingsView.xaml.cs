/*
 * Code-behind for a settings grid whose three speed buttons each write their matching fan speed
 * level into the bound view model's scheduled speed.
 */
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

        /// <summary>
        /// The three click handlers differ only in the level they pass to SetSpeed.
        /// </summary>
        void SpeedHighBtn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(ViewModels.DefaultFanSpeedLevel.High);
        }

        void SpeedMed_btn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(ViewModels.DefaultFanSpeedLevel.Medium);
        }

        void SpeedLowBtn_Clicked(object sender, EventArgs e)
        {
            SetSpeed(ViewModels.DefaultFanSpeedLevel.Low);
        }

        /// <summary>
        /// Casting BindingContext throws if it is null or of another type, so the view model must
        /// be bound before any button is tapped.
        /// </summary>
        void SetSpeed(double speed)
        {
            ((ViewModels.PowerOnDeactivatedTimerSettingsViewModel)BindingContext).SpeedToSchedule = speed;
        }
    }
}
