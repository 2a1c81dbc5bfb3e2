/*
 * Bindable view carrying one DateTime, two-way by default so native edits reach the source.
 */
using System;
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class TimePicker : View
    {
        public static BindableProperty DateTimeProperty =
            BindableProperty.Create(nameof(DateTime), typeof(DateTime), typeof(TimePicker), default(DateTime), BindingMode.TwoWay);

        public DateTime DateTime
        {
            get => (DateTime)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }
    }
}
