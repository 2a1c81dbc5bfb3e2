/*
 * Builds a tick bar with one item per whole degree of the sensor range, then recolors the ticks
 * against the slider's threshold.
 */
using System;
using System.Linq;
using Cyrivia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorTempView : ContentView
    {
        public SensorTempView()
        {
            InitializeComponent();

            // The count includes both ends, so a range of 10 to 30 gives 21 ticks.
            BindableLayout.SetItemsSource(_tickBar, Enumerable.Range
                (0, TemperatureSensor.MaxTemperatureInt - TemperatureSensor.MinTemperatureInt + 1)
                .ToList());
        }

        void SliderViewThresholdValueChanged(object sender, double newValue)
        {
            // Exits early if the layout has not yet created the ticks.
            if (_tickBar.Children.Count == 0)
                return;

            var total = TemperatureSensor.MaxTemperatureInt - TemperatureSensor.MinTemperatureInt + 1;

            for (int index = 0; index < total; ++index)
            {
                // The last child stands for the lowest temperature. Ticks below the threshold get
                // the secondary color.
                var tick = (BoxView)_tickBar.Children[total - 1 - index];
                tick.BackgroundColor = ((TemperatureSensor.MinTemperature + index) < newValue) ?
                    AppResources.SecondaryColor : AppResources.AccentColor;
            }
        }
    }
}
