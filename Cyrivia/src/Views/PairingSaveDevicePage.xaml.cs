/*
 * Builds a XAML-compiled page and, on iOS versions below 11, pushes its content down by adding 20
 * to the top padding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using DevicePlatform = Xamarin.Essentials.DevicePlatform;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PairingSaveDevicePage : ContentPage
    {
        public PairingSaveDevicePage()
        {
            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11)
            {
                // Runs after InitializeComponent, so any padding set in XAML is kept and only the
                // top grows by 20; a top of 10 becomes 30.
                Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom);
            }
        }
    }
}
