/*
 * Attached IsEnabled property for ImageButton. Turning it on subscribes a click handler that
 * resolves IDeviceService from the Prism container and vibrates for 50 ms on each click.
 */
using System;
using Cyrivia.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace Cyrivia.Common
{
    public static class VibrateBehavior
    {
        /// <summary>
        /// The cast means that attaching this to anything but an ImageButton throws
        /// InvalidCastException.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.CreateAttached("IsEnabled", typeof(bool), typeof(VibrateBehavior), false,
            propertyChanged: (b, o, n) => OnIsEnabledChanged((ImageButton)b, (bool)n));

        public static bool GetIsEnabled(BindableObject view)
        {
            return (bool)view.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(BindableObject view, bool value)
        {
            view.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(ImageButton button, bool isEnabled)
        {
            // Unsubscribing first keeps at most one handler, even when true is set twice.
            button.Clicked -= OnClicked;
            if (isEnabled)
                button.Clicked += OnClicked;
        }

        /// <summary>
        /// Application.Current must be a PrismApplicationBase, or this cast throws.
        /// </summary>
        private static void OnClicked(object sender, EventArgs e)
        {
            ((PrismApplicationBase)Application.Current).Container.Resolve<IDeviceService>().Vibrate(TimeSpan.FromMilliseconds(50));
        }
    }
}
