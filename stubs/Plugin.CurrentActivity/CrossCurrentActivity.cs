// Stand-in for Plugin.CurrentActivity: the activity handed to Init is the current one; no lifecycle callbacks or waiting for an activity.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    internal sealed class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; private set; }
        /// <summary>
        /// Activity changes only on a later Init call.
        /// </summary>
        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}
