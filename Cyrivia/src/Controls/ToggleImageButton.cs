/*
 * An image button that shows CheckedSource or UncheckedSource depending on IsChecked. Changing
 * either source or IsChecked reassigns Source. After an IsChecked change, subclasses are told
 * through the virtual IsCheckedChanged.
 */
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    public class ToggleImageButton : ImageButton
    {
        /// <summary>
        /// Two-way by default, so a toggle made on the control flows back to the bound source.
        /// </summary>
        public static BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ToggleImageButton), default(bool), BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ToggleImageButton)b).OnIsCheckedPropertyChanged((bool)n));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public static BindableProperty CheckedSourceProperty =
            BindableProperty.Create(nameof(CheckedSource), typeof(ImageSource), typeof(ToggleImageButton), default,
                propertyChanged: (b, o, n) => UpdateCheckImage((ToggleImageButton)b));

        public ImageSource CheckedSource
        {
            get => (ImageSource)GetValue(CheckedSourceProperty);
            set => SetValue(CheckedSourceProperty, value);
        }

        public static BindableProperty UncheckedSourceProperty =
            BindableProperty.Create(nameof(UncheckedSource), typeof(ImageSource), typeof(ToggleImageButton), default,
                propertyChanged: (b, o, n) => UpdateCheckImage((ToggleImageButton)b));

        public ImageSource UncheckedSource
        {
            get => (ImageSource)GetValue(UncheckedSourceProperty);
            set => SetValue(UncheckedSourceProperty, value);
        }

        /// <summary>
        /// Static so that the static property-changed lambdas can call it. It reads all three
        /// properties each time, so any change order gives the same image.
        /// </summary>
        private static void UpdateCheckImage(ToggleImageButton btn)
        {
            btn.Source = btn.IsChecked ? btn.CheckedSource : btn.UncheckedSource;
        }

        private void OnIsCheckedPropertyChanged(bool isChecked)
        {
            UpdateCheckImage(this);
            // Called after Source is already updated, with the new checked value.
            IsCheckedChanged(isChecked);
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to toggling.
        /// </summary>
        protected virtual void IsCheckedChanged(bool isChecked)
        {

        }
    }
}
