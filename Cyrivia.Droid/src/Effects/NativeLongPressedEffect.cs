/*
 * Forwards Android long-clicks on the native view behind a Xamarin.Forms element to that element's
 * shared LongPressedEffect, which runs its command. Attachment uses Control when the renderer
 * exposes one and falls back to Container otherwise. The _attached flag keeps repeated attach or
 * detach calls from adding or removing the handler twice.
 */
using Android.Views;
using System.Linq;
using Cyrivia.Droid.Effects;
using Cyrivia.Effects;
using Cyrivia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(NativeLongPressedEffect), nameof(LongPressedEffect))]
namespace Cyrivia.Droid.Effects
{
    public class NativeLongPressedEffect : PlatformEffect
    {
        bool _attached;

        protected override void OnAttached()
        {
            if (_attached == false)
            {
                // Set long pressed
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                }

                _attached = true;
            }
        }

        void Control_LongClick(object sender, global::Android.Views.View.LongClickEventArgs e)
        {
            // First throws if the element carries no LongPressedEffect, so this handler relies on
            // the shared effect being present in Element.Effects.
            var effect = Element.Effects.OfType<LongPressedEffect>().First();
            effect.ExecuteCommand(Element);
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                // Set long pressed
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
