/*
 * Passes each tapped list item, as a temperature sensor, to the bound view model's select command,
 * and pads the page top on older iOS.
 */
using System;
using Cyrivia.Models;
using Cyrivia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSensorPage : ContentPage
    {
        public SelectSensorPage()
        {
            InitializeComponent();

            // iOS versions below 11 get 20 extra units of top padding; other edges keep their XAML
            // values.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 11)
                Padding = new Thickness(Padding.Left, Padding.Top + 20, Padding.Right, Padding.Bottom);
        }

        /// <summary>
        /// The BindingContext must be a SelectSensorPageViewModel and each tapped item a
        /// TemperatureSensor, or the casts throw InvalidCastException.
        /// </summary>
        void AvailableSensorsListViewItemTapped(object sender, ItemTappedEventArgs e)
            => ((SelectSensorPageViewModel)BindingContext).SelectSensorCommand.Execute((TemperatureSensor)e.Item);
    }
}
