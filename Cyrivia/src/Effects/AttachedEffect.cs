/*
 * Shared handlers that let an attached property switch a routing effect on or off. When the new
 * value equals the trigger value, a new effect instance is added to the view. Any other value
 * removes the first effect of that type, if one is present. The bool overload uses true as its
 * trigger.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Cyrivia.Effects
{
    public static class AttachedEffect
    {
        public static void OnPropertyValueChanged<TEffect, TView, TValue>(TView view, TValue newValue, TValue attachOnValue)
            where TEffect : RoutingEffect, new()
            where TView : View
        {
            if (view == null)
                return;

            // Each matching value adds another instance. Because bindable properties call back
            // only on change, a true after a false adds just one.
            if (attachOnValue.Equals(newValue))
            {
                view.Effects.Add(new TEffect());
            }
            else
            {
                var existingEffect = view.Effects.FirstOrDefault(e => e is TEffect);
                if (existingEffect != null)
                {
                    view.Effects.Remove(existingEffect);
                }
            }
        }

        public static void OnPropertyValueChanged<TEffect, TView>(TView view, bool newValue)
            where TEffect : RoutingEffect, new()
            where TView : View
        {
            OnPropertyValueChanged<TEffect, TView, bool>(view, newValue, true);
        }
    }
}
