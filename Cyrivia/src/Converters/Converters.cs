/*
 * Value converters for the app's XAML bindings. Nearly all derive from OneWayConverter, whose
 * ConvertBack returns Binding.DoNothing so edits on the target side leave the source alone. Only
 * PowerOffScheduleTimeConverter overrides it, mapping between a TimeSpan and a slider step from 1
 * to 12. The rest turn enums, sensor lists, speeds and durations into bools, colours, image
 * sources and text, and the schedule text converters reuse each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cyrivia.Models;
using Cyrivia.Properties;
using Cyrivia.ViewModels;
using Xamarin.Forms;

namespace Cyrivia.Converters
{
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class OnOffToBoolConverter : OneWayConverter
    {
        // ConvertBack does nothing: the toggle command reads Device.Oscillation to decide the new state.
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is OnOff onOff && onOff == OnOff.On;
        }
    }

    public class ObjectToBoolConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bool passes through and any other non-null value counts as true. Any non-null
            // parameter inverts the result, so null with a parameter gives true.
            bool result = value is bool b ? b : value != null;
            return parameter == null ? result : !result;
        }
    }

    public class TempSensorStateImgSrcCoverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With a sensor list, the parameter is an item index. The selected item shows
            // sensorSel; otherwise its sensor decides, with Rssi 0 counting as off. An index past
            // the end leaves null and so gives sensorOff.
            if (value is IEnumerable<SensorItem> items)
            {
                var item = items.ElementAtOrDefault(System.Convert.ToInt32(parameter));
                if (item != null && item.Index == item.SelectedIndex)
                    return ImageSource.FromFile("sensorSel");
                value = item?.Sensor;
            }
            return ImageSource.FromFile(value is TemperatureSensor sensor && sensor.Rssi != 0 ? "sensorOn" : "sensorOff");
        }
    }

    public class TempDiffSensorTempTextColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value falls back to the parameter; if both are null, Convert.ToInt32 gives 0
            // and the first colour.
            return Color.FromHex(System.Convert.ToInt32(value ?? parameter) == 0 ? "#FF6706" : "#6392C7");
        }
    }

    public class HomeSpeedConverter : OneWayConverter
    {
        // Speed has an internal setter: changes go through SliderView.ValueChanged.
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as FanDeviceSpeed)?.Value ?? FanDeviceSpeed.Min;
        }
    }

    public class OscilationSpeedConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals compares type as well as value, so a boxed enum never equals a string
            // parameter with the same name.
            return Equals(value, parameter);
        }
    }

    public class SelectSensorTitleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(Resources.SelectSensorTitle, Equals(value, 1) ? "B" : "A");
        }
    }

    public class SpeedToImgConverter : OneWayConverter
    {
        internal static string ImageName(double speed)
        {
            // Example: 3.9 gives speedLow, 4 and 10.5 give speedMed, and 11 gives speedHigh.
            return speed < 4 ? "speedLow" : speed < 11 ? "speedMed" : "speedHigh";
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double speed = System.Convert.ToDouble(parameter);
            // The parameter is this image's own speed; "_checked" is appended only on an exact
            // match with the bound value.
            return ImageSource.FromFile(ImageName(speed) + (System.Convert.ToDouble(value) == speed ? "_checked" : ""));
        }
    }

    public class PowerOnScheduleTimerSpeedImgSrcConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(SpeedToImgConverter.ImageName(System.Convert.ToDouble(value)) + "_checked");
        }
    }

    public class PowerOffScheduleTimeConverter : OneWayConverter
    {
        // Slider steps 1..12.
        static readonly double[] StepMinutes = { 15, 30, 45, 60, 90, 120, 180, 240, 300, 360, 480, 720 };

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Counts the steps shorter than the time. Sixty minutes gives 3 + 1 = step 4 (60), 70
            // rounds up to step 5 (90), and anything over 720 gives 13, past the last step.
            double minutes = ((TimeSpan)value).TotalMinutes;
            return (double)StepMinutes.Count(m => m < minutes) + 1;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is rounded, then clamped to 1..12. Math.Round rounds halves to even, so
            // 4.5 gives step 4, which is 60 minutes.
            int step = Math.Max(1, Math.Min(StepMinutes.Length, (int)Math.Round(System.Convert.ToDouble(value))));
            return TimeSpan.FromMinutes(StepMinutes[step - 1]);
        }
    }

    public class PowerOffScheduleTimeTextConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var time = (TimeSpan)value;
            // Under an hour this shows whole minutes (45 gives "45"). From an hour on, it shows
            // hours with at most one decimal (90 minutes gives "1.5", 120 gives "2").
            return time.TotalMinutes < 60 ? time.TotalMinutes.ToString("0", culture) : time.TotalHours.ToString("0.#", culture);
        }
    }

    public class PowerOffScheduleTimeTextFractionConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((TimeSpan)value).TotalMinutes < 60 ? Resources.UnitMinutes : Resources.UnitHours;
        }
    }

    public class ScheduleTimeOffActivationBtnTextConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Joins TimerOffIn, the number and the unit label with single spaces.
            return $"{Resources.TimerOffIn} {new PowerOffScheduleTimeTextConverter().Convert(value, targetType, parameter, culture)} "
                + new PowerOffScheduleTimeTextFractionConverter().Convert(value, targetType, parameter, culture);
        }
    }
}
