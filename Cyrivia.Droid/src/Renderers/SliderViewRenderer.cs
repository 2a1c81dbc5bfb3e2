/*
 * Registers CyriviaSlider with a plain ViewRenderer subclass that adds no behaviour beyond the
 * base renderer.
 */
using Android.Content;
using Android.Graphics;
using Cyrivia.Controls;
using Cyrivia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CyriviaSlider), typeof(SliderViewRenderer))]

namespace Cyrivia.Droid.Renderers
{
    internal class SliderViewRenderer : ViewRenderer
    {
        public SliderViewRenderer(Context context) : base(context)
        {
        }
    }
}
