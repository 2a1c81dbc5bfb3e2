/*
 * Mirrors one DateTime between the shared TimePicker element and the native TimePickerLayout. The
 * value is pushed down when an element attaches and whenever its DateTime property changes, and
 * the native DateTimeChanged event writes it back to Element.DateTime. The _updating flag mutes
 * that event while the renderer sets the native value, so a push down does not echo back up.
 */
using System.ComponentModel;
using Android.Content;
using Cyrivia.Droid.Controls;
using Cyrivia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Cyrivia.Controls.TimePicker), typeof(TimePickerRenderer))]

namespace Cyrivia.Droid.Renderers
{
    internal class TimePickerRenderer : ViewRenderer<Cyrivia.Controls.TimePicker, TimePickerLayout>
    {
        bool _updating;

        public TimePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Cyrivia.Controls.TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                // Created once per renderer; a later element swap keeps the same control and
                // handler.
                SetNativeControl(new TimePickerLayout(Context));
                Control.DateTimeChanged += (sender, args) =>
                {
                    if (!_updating)
                        Element.DateTime = Control.DateTime;
                };
            }

            if (e.NewElement != null)
                UpdateDateTime();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(Cyrivia.Controls.TimePicker.DateTime))
                UpdateDateTime();
        }

        void UpdateDateTime()
        {
            _updating = true;
            Control.DateTime = Element.DateTime;
            _updating = false;
        }
    }
}
