/*
 * Declares a ShowClearButton attached property for entries, with a default of false. Setting it to
 * true adds a ClearEntryEffect to the entry, and setting it back to false removes that effect
 * again through AttachedEffect.
 */
using Xamarin.Forms;

namespace Cyrivia.Effects
{
    public static class EntryEffects
    {
        /// <summary>
        /// The callback runs only when the value changes, so an entry left at the default false
        /// gets no effect.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty =
           BindableProperty.CreateAttached("ShowClearButton", typeof(bool), typeof(EntryEffects), false, BindingMode.OneWay, null,
           (BindableObject s, object o, object n) => OnShowClearButtonChanged(s, (bool)n));

        public static bool GetShowClearButton(BindableObject view)
        {
            return (bool)view.GetValue(ShowClearButtonProperty);
        }

        public static void SetShowClearButton(BindableObject view, bool value)
        {
            view.SetValue(ShowClearButtonProperty, value);
        }

        private static void OnShowClearButtonChanged(BindableObject b, bool newValue)
        {
            AttachedEffect.OnPropertyValueChanged<ClearEntryEffect, Entry>((Entry)b, newValue);
        }
    }
}
