/*
 * Runs a Xamarin.Forms animation on a view and feeds values from start to finish into the caller's
 * callback. When reversal is asked for, two child animations are chained, so the value rises over
 * the first half of the duration and falls back over the second. The overload without easing
 * passes null on to the full method.
 */
using System;
using Xamarin.Forms;

namespace Cyrivia.Utility
{
    public static class AnimationExtensions
    {
        public static void StartAnimation(this View view, string name, Action<double> callback, double start, double finish, TimeSpan duration, bool autoRepeat, bool autoReverse, Easing easing)
        {
            if (autoReverse)
            {
                var animationGrowUp = new Animation(callback, start, finish);
                var animationGrowDown = new Animation(callback, finish, start);

                var fullAnimation = new Animation();
                // Child ranges are fractions of the parent duration: with 2 seconds and values 0
                // to 1, the value reaches 1 at 1 second and returns to 0 at 2 seconds.
                fullAnimation.Add(0, 0.5, animationGrowUp);
                fullAnimation.Add(0.5, 1, animationGrowDown);

                // Frames come every 16 ms, and fractional milliseconds of the duration are
                // truncated by the cast. The repeat callback returns autoRepeat, so Commit
                // restarts the animation after each run while it is true.
                fullAnimation.Commit(view, name, 16, (uint)duration.TotalMilliseconds, easing, null, () => autoRepeat);
            }
            else
            {
                var animation = new Animation(callback, start, finish);
                animation.Commit(view, name, 16, (uint)duration.TotalMilliseconds, easing, null, () => autoRepeat);
            }
        }

        public static void StartAnimation(this View view, string name, Action<double> callback, double start, double finish, TimeSpan duration, bool autoRepeat, bool autoReverse)
        {
            StartAnimation(view, name, callback, start, finish, duration, autoRepeat, autoReverse, null);
        }
    }
}
