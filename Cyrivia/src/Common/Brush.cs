/*
 * Describes a linear gradient as stops plus start and end points. SetBackground shows it on a view
 * through a ViewBackgroundBrushEffect, which it adds, updates in place or removes.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrivia.Effects;
using Xamarin.Forms;

namespace Cyrivia.Common
{
    public abstract class Brush
    {
    }

    public class LinearGradientBrush : Brush
    {
        public IList<GradientStop> GradientStops { get; } = new List<GradientStop>();

        public Point StartPoint { get; set; } = new Point(0, 0);

        public Point EndPoint { get; set; } = new Point(0, 1);
    }

    public class GradientStop
    {
        public Color Color { get; set; }

        public double Offset { get; set; }
    }

    public static class BrushExtensions
    {
        public static void SetBackground(this View view, Brush brush)
        {
            // Only the first such effect is looked at, so repeated calls keep a single effect per
            // view, and a null brush removes it.
            var effect = view.Effects.OfType<ViewBackgroundBrushEffect>().FirstOrDefault();
            if (brush == null)
            {
                if (effect != null)
                    view.Effects.Remove(effect);
            }
            else if (effect == null)
            {
                view.Effects.Add(new ViewBackgroundBrushEffect(brush));
            }
            else
            {
                effect.Brush = brush;
            }
        }
    }
}
