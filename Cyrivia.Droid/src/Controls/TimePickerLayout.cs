/*
 * A full-width LinearLayout that hosts a TimePickerEx inflated from a layout resource. It exposes
 * the picker's DateTime and re-raises its DateTimeChanged with itself as the sender.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Cyrivia.Droid.Controls
{
    class TimePickerLayout : LinearLayout
    {
        private readonly TimePickerEx _timePicker;

        public event EventHandler DateTimeChanged;

        public DateTime DateTime
        {
            get => _timePicker.DateTime;
            set => _timePicker.DateTime = value;
        }

        public TimePickerLayout(Context context) : base(context)
        {
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // The resource's root must be a TimePickerEx or the cast throws. Because it is
            // inflated without a parent, its layout parameters are left to AddView.
            _timePicker = (TimePickerEx)layoutInflater.Inflate(Resource.Layout.time_picker_ex, null, false);
            _timePicker.DateTimeChanged += TimePickerDateTimeChanged;
            AddView(_timePicker);
        }

        private void TimePickerDateTimeChanged(object sender, EventArgs e)
        {
            DateTimeChanged?.Invoke(this, e);
        }
    }
}
