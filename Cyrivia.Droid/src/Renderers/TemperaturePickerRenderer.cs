/*
 * Keeps the shared TemperaturePicker element and the native TempPickerView in step both ways. When
 * an element attaches, and on any change to Min, Max, TempMode or Value, the renderer copies these
 * down to the native control. A native ValueChanged copies the picked value back into
 * Element.Value. Values pass through the mirror MinValue + MaxValue - x in both directions, and
 * the _updating flag mutes the native event while the renderer itself is writing.
 */
using System.ComponentModel;
using Android.Content;
using Cyrivia.Controls;
using Cyrivia.Droid.Controls;
using Cyrivia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TemperaturePicker), typeof(TemperaturePickerRenderer))]

namespace Cyrivia.Droid.Renderers
{
    // TempPickerView lists the temperatures from Max down to Min, so its index runs opposite to the value.
    internal class TemperaturePickerRenderer : ViewRenderer<TemperaturePicker, TempPickerView>
    {
        /// <summary>
        /// Set only while UpdatePicker runs. Without it, writing Control.Value would raise
        /// ValueChanged and push a value back into Element.Value in the middle of the update.
        /// </summary>
        bool _updating;

        public TemperaturePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TemperaturePicker> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                // The control and its handler are created once; a later element swap reuses them
                // and only reruns UpdatePicker.
                SetNativeControl(new TempPickerView(Context));
                Control.ValueChanged += (sender, args) =>
                {
                    // Example: with MinValue 16 and MaxValue 30, a native value of 18 gives
                    // Element.Value 16 + 30 - 18 = 28.
                    if (!_updating)
                        Element.Value = Control.MinValue + Control.MaxValue - Control.Value;
                };
            }

            if (e.NewElement != null)
                UpdatePicker();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(TemperaturePicker.Min) || e.PropertyName == nameof(TemperaturePicker.Max) ||
                e.PropertyName == nameof(TemperaturePicker.TempMode) || e.PropertyName == nameof(TemperaturePicker.Value))
                UpdatePicker();
        }

        void UpdatePicker()
        {
            _updating = true;
            Control.Min = Element.Min;
            Control.Max = Element.Max;
            Control.TempMode = Element.TempMode;
            // Applying the same mirror twice returns the original number, so a value written here
            // and read back by the handler comes out unchanged.
            Control.Value = Control.MinValue + Control.MaxValue - Element.Value;
            _updating = false;
        }
    }
}
