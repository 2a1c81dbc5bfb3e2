/*
 * Builds the preferences page from compiled XAML and adds 20 units of top padding on iOS versions
 * before 11.
 */
using System;
using Cyrivia.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : ContentPage
    {
        public PreferencesPage()
        {
            // Loading the XAML first means the padding step below adds to any padding it set
            // instead of being overwritten.
            InitializeComponent();
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11)
                Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom); //Leave room for the status bar on iOS versions before 11.
        }
    }
}
