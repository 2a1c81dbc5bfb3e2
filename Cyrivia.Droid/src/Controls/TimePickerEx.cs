/*
 * Extends TimePicker with a DateTime property that keeps the date, and raises DateTimeChanged only
 * for changes made in the picker, not through the property.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Cyrivia.Droid.Controls
{
    public class TimePickerEx : TimePicker
    {
        private DateTime _dateTime;
        private bool _settingTime;

        public event EventHandler DateTimeChanged;

        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                if (value != _dateTime)
                {
                    _dateTime = value;
                    // Setting Hour and Minute raises TimeChanged, and the flag makes the handler
                    // ignore it. Otherwise _dateTime would be overwritten with a half-updated time
                    // and DateTimeChanged would be raised.
                    _settingTime = true;
                    Hour = value.Hour;
                    Minute = value.Minute;
                    _settingTime = false;
                }
            }
        }

        public TimePickerEx(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TimeChanged += TimePickerTimeChanged;
        }

        private void TimePickerTimeChanged(object sender, TimeChangedEventArgs e)
        {
            if (_settingTime)
                return;
            // Keeps the stored date, takes the hour and minute from the picker, and sets seconds
            // to zero.
            DateTime = new DateTime(_dateTime.Year, _dateTime.Month, _dateTime.Day, e.HourOfDay, e.Minute, 0);
            DateTimeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
