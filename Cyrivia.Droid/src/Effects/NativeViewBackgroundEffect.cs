/*
 * Android side of ViewBackgroundBrushEffect: it paints the element's container background from the
 * effect's brush and redraws whenever the effect raises PropertyChanged. Only a
 * LinearGradientBrush produces a drawable, a rectangle whose shader factory scales the brush's
 * relative start and end points to the view's size; any other brush, or no effect, clears the
 * background. Attaching subscribes to the shared effect and forwards the element to it, and
 * detaching undoes those steps in reverse order.
 */
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Cyrivia.Droid.Effects;
using Cyrivia.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(NativeViewBackgroundEffect), "ViewBackgroundBrushEffect")]
namespace Cyrivia.Droid.Effects
{
    class NativeViewBackgroundEffect : PlatformEffect
    {
        private ViewBackgroundBrushEffect _effect;

        protected override void OnAttached()
        {
            // First throws if the element carries no such effect.
            _effect = Element.Effects.OfType<ViewBackgroundBrushEffect>().First();
            _effect.PropertyChanged += ViewBackgroundEffectPropertyChanged;
            _effect.OnAttached(Element);
            UpdateBackgroundDrawable();
        }

        protected override void OnDetached()
        {
            _effect.OnDetached();
            _effect.PropertyChanged -= ViewBackgroundEffectPropertyChanged;
            _effect = null;
            // This reads the element's effects again rather than _effect, so once the effect has
            // been removed the background is cleared.
            UpdateBackgroundDrawable();
        }

        private void ViewBackgroundEffectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateBackgroundDrawable();
        }

        private ViewBackgroundBrushEffect GetElementEffect()
        {
            return Element.Effects.OfType<ViewBackgroundBrushEffect>().FirstOrDefault();
        }

        private void UpdateBackgroundDrawable()
        {
            var effect = GetElementEffect();
            Container.SetBackground(GetDrawable(effect?.Brush));
        }

        private Drawable GetDrawable(Common.Brush brush)
        {
            if (brush is Common.LinearGradientBrush linearGradientBrush)
            {
                return GetDrawable(linearGradientBrush);
            }
            return null;
        }

        private Drawable GetDrawable(Common.LinearGradientBrush linearGradientBrush)
        {
            var drawable = new PaintDrawable
            {
                Shape = new RectShape()
            };

            drawable.SetShaderFactory(new LinearGradientShaderFactory
            {
                Colors = linearGradientBrush.GradientStops.Select(gs => (int) gs.Color.ToAndroid()).ToArray(),
                ColorPositions = linearGradientBrush.GradientStops.Select(gs => (float)gs.Offset).ToArray(),
                StartPosition = linearGradientBrush.StartPoint,
                EndPosition = linearGradientBrush.EndPoint
            });

            return drawable;
        }

        private class LinearGradientShaderFactory : ShapeDrawable.ShaderFactory
        {
            public Xamarin.Forms.Point StartPosition { get; set; }
            public Xamarin.Forms.Point EndPosition { get; set; }
            public int[] Colors { private get; set; }
            public float[] ColorPositions { private get; set; }

            /// <summary>
            /// Called with the drawable's size. The points are fractions of that size, so
            /// StartPoint (0,0) and EndPoint (1,1) on a 200×100 view run the gradient from (0,0) to
            /// (200,100). Repeat tiles the gradient beyond those ends.
            /// </summary>
            public override Shader Resize(int width, int height)
            {
                return new LinearGradient(
                    width * (float)StartPosition.X, height * (float)StartPosition.Y,
                    width * (float)EndPosition.X, height * (float)EndPosition.Y,
                    Colors, ColorPositions, Shader.TileMode.Repeat);
            }
        }
    }
}
