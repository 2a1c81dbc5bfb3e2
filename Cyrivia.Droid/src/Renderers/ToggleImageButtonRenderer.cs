/*
 * Maps TintedImageButton to an ImageButtonRenderer subclass whose only override passes straight to
 * the base, so the button renders like a standard Xamarin.Forms ImageButton.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Cyrivia.Controls;
using Cyrivia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TintedImageButton), typeof(ToggleImageButtonRenderer))]

namespace Cyrivia.Droid.Renderers
{
    public class ToggleImageButtonRenderer : ImageButtonRenderer
    {
        public ToggleImageButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
        {
            base.OnElementChanged(e);
        }
    }
}
