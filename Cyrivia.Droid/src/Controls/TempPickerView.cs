/*
 * A NumberPicker whose integer range is shown as degree labels, either as is (Celsius) or
 * converted to Fahrenheit; changing Min, Max or TempMode rebuilds the labels.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Widget;
using Cyrivia.Models;

namespace Cyrivia.Droid.Controls
{
    class TempPickerView : NumberPicker
    {
        public double Min
        {
            get => MinValue;
            set
            {
                // Labels are cleared before a bound changes so the old array is never paired with
                // the new range; fractional values are truncated.
                SetDisplayedValues(null);
                MinValue = (int)value;
                OnTempModeChanged(TempMode);
            }
        }

        public double Max
        {
            get => MaxValue;
            set
            {
                SetDisplayedValues(null);
                MaxValue = (int)value;
                OnTempModeChanged(TempMode);
            }
        }

        private TempMode _tempMode;
        public TempMode TempMode
        {
            get => _tempMode;
            set
            {
                if (_tempMode != value)
                {
                    _tempMode = value;
                    OnTempModeChanged(value);
                }
            }
        }

        public TempPickerView(Context context) : base(context)
        {
            OnTempModeChanged(TempMode.Celsius);
        }

        void OnTempModeChanged(TempMode tempMode)
        {
            // Both bounds are 0 after construction, so no labels are built until a range is set.
            if (MinValue == 0 && MaxValue == 0)
            {
                return;
            }

            // Labels run from high to low: for 20..22 the picker at value 20 shows 22°. Fahrenheit
            // is rounded to one decimal, so 22 shows 71.6°.
            var range = Enumerable.Range(MinValue, MaxValue - MinValue + 1).ToArray().Reverse();
            var displayedValues = range.Select(i =>
                    TempMode == TempMode.Fahrenheit
                        ? $"{Math.Round(i * 9.0 / 5.0 + 32.0, 1)}°"
                        : $"{i}°")
                .ToArray();

            SetDisplayedValues(displayedValues);
        }
    }
}
