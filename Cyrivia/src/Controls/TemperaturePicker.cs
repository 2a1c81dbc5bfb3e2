/*
 * Bindable view describing a temperature choice: Min and Max bounds (both 0 by default), a
 * whole-number Value, and the TempMode unit.
 */
using Cyrivia.Models;
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class TemperaturePicker : View
    {
        public static BindableProperty MinProperty =
            BindableProperty.Create(nameof(Min), typeof(double), typeof(TemperaturePicker), 0.0);

        public double Min
        {
            get => (double)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public static BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(double), typeof(TemperaturePicker), 0.0);

        public double Max
        {
            get => (double)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        /// <summary>
        /// Value is an int while the bounds are doubles. It binds two ways by default, so a pick
        /// made on the native side flows back to the bound source.
        /// </summary>
        public static BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(TemperaturePicker), 0, BindingMode.TwoWay);

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static BindableProperty TempModeProperty =
            BindableProperty.Create(nameof(TempMode), typeof(TempMode), typeof(TemperaturePicker), TempMode.Celsius);

        public TempMode TempMode
        {
            get => (TempMode)GetValue(TempModeProperty);
            set => SetValue(TempModeProperty, value);
        }
    }
}
