/*
 * Shows a close icon at the right end of an Android entry field while it has focus and holds text,
 * and clears the text when that icon is tapped. Attaching subscribes to touch, focus and
 * text-change events, and detaching removes the same three handlers. Focus and text changes decide
 * whether the icon is shown. A touch release inside the right compound-padding area clears the
 * text only while the icon is present.
 */
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using System;
using Cyrivia.Effects;
using Cyrivia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ResolutionGroupName(Constants.EffectNamespace)]
[assembly: ExportEffect(typeof(Cyrivia.Droid.Effects.ClearEntryEffect), nameof(ClearEntryEffect))]
namespace Cyrivia.Droid.Effects
{
    public class ClearEntryEffect : PlatformEffect
    {
        private FormsEditText EditText => (FormsEditText)Control;

        protected override void OnAttached()
        {
            EditText.Touch += Touched;
            EditText.FocusChange += FocusChange;
            EditText.AfterTextChanged += AfterTextChanged;
        }

        protected override void OnDetached()
        {
            EditText.Touch -= Touched;
            EditText.FocusChange -= FocusChange;
            EditText.AfterTextChanged -= AfterTextChanged;
        }

        private void FocusChange(object sender, AView.FocusChangeEventArgs e)
        {
            UpdateClearBtn(e.HasFocus && EditText.Text?.Length > 0);
        }

        private void UpdateClearBtn(bool showBtn)
        {
            var closeButton = showBtn ? GetCloseButtonDrawable() : null;
            // Only the right slot ever receives a drawable; passing null there removes the icon,
            // and the other three slots are always set to null.
            EditText.SetCompoundDrawablesWithIntrinsicBounds(null, null, closeButton, null);
        }

        private void AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // Text changes while unfocused are ignored, so a field edited from code without focus
            // never gains the icon.
            if (EditText.IsFocused)
            {
                UpdateClearBtn(e.Editable.Length() > 0);
            }
        }

        private Drawable GetCloseButtonDrawable()
        {
            return ContextCompat.GetDrawable(EditText.Context, Resource.Drawable.ic_close);
        }

        private void Touched(object sender, AView.TouchEventArgs e)
        {
            var motionEvent = e.Event;
            // CompoundPaddingRight includes the width of the right drawable, so start is the x
            // coordinate where the icon area begins.
            var start = EditText.Width - EditText.CompoundPaddingRight;
            // Compound drawables come back in left, top, right, bottom order, so index 2 is the
            // close icon. Setting Text to null below raises AfterTextChanged with length 0, which
            // hides the icon again.
            if (motionEvent.Action == Android.Views.MotionEventActions.Up && EditText.GetCompoundDrawables()[2] != null && motionEvent.GetX() >= start)
            {
                EditText.Text = null;
            }

            // Leaving the event unhandled lets the EditText keep its normal touch handling, such
            // as focusing and placing the cursor.
            e.Handled = false;
        }
    }
}
