// Stand-in for Mono.Android (Android.Widget, Android.Text): widget state and change events only; no measuring, drawing, IME or spinners.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text {
    public interface IEditable {
        int Length();
    }

    internal sealed class Editable : IEditable {
        readonly string text;
        public Editable(string text) { this.text = text ?? ""; }
        public int Length() => text.Length;
        public override string ToString() => text;
    }

    public class AfterTextChangedEventArgs : EventArgs {
        internal AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
}

namespace Android.Widget {
    public class LinearLayout : ViewGroup {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TextView : View {
        string text = "";
        readonly Drawable[] compound = new Drawable[4];
        internal TextView(Context context) : base(context) { }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Text {
            get => text;
            set {
                value ??= "";
                if (value == text) return;
                text = value;
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(value)));
            }
        }

        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) {
            compound[0] = left; compound[1] = top; compound[2] = right; compound[3] = bottom;
        }

        // Drawables carry no bitmap, so a compound drawable adds no width.
        public int CompoundPaddingRight => 0;
    }

    public class EditText : TextView {
        internal EditText(Context context) : base(context) { }
    }

    public class NumberPicker : LinearLayout {
        int min, max, value;
        public NumberPicker(Context context) : base(context) { }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public int MinValue { get => min; set { min = value; this.value = Math.Max(this.value, min); } }
        public int MaxValue { get => max; set { max = value; this.value = Math.Min(this.value, max); } }
        public int Value { get => value; set => this.value = Math.Max(min, Math.Min(max, value)); }
        internal string[] DisplayedValues { get; private set; }

        /// <summary>
        /// There is no length check here. Android's NumberPicker throws when the array is shorter
        /// than MaxValue - MinValue + 1.
        /// </summary>
        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;

        // A user's scroll: unlike the Value setter, this notifies the listener.
        internal void Scroll(int newValue) {
            var old = value;
            Value = newValue;
            if (old != value) ValueChanged?.Invoke(this, new ValueChangeEventArgs());
        }

        public class ValueChangeEventArgs : EventArgs {
            internal ValueChangeEventArgs() { }
        }
    }

    public class TimePicker : ViewGroup {
        int hour, minute;
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        public int Hour { get => hour; set => SetTime(value, minute); }
        public int Minute { get => minute; set => SetTime(hour, value); }

        void SetTime(int h, int m) {
            if (h == hour && m == minute) return;
            hour = h; minute = m;
            TimeChanged?.Invoke(this, new TimeChangedEventArgs(h, m));
        }

        public class TimeChangedEventArgs : EventArgs {
            internal TimeChangedEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
