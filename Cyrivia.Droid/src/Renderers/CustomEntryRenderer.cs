/*
 * Renders CustomEntry with the standard Android entry renderer but removes the native background,
 * which drops the default underline. Calls made while no native control exists are skipped.
 */
using Android.Content;
using Cyrivia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Cyrivia.Controls.CustomEntry), typeof(CustomEntryRenderer))]

namespace Cyrivia.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            var formsEditText = Control;
            if (formsEditText == null) return;

            formsEditText.SetBackground(null);
        }
    }
}
