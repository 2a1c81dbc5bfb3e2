/*
 * Code-behind for a compiled XAML page that builds its layout and, on iOS versions before 11, adds
 * 20 units of top padding.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerTimerSettingsPage : ContentPage
    {
        public PowerTimerSettingsPage()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so the extra top space adds to any padding the
            // XAML sets instead of being overwritten by it.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11)
            {
                Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom);
            }
        }
    }
}
