// Stand-in for Plugin.CurrentActivity: follows the resumed activity through the application's activity lifecycle callbacks, as the real plugin does.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Unlike the real plugin's interface, this one has no AppContext or ActivityStateChanged
    /// event; only the Activity reference is tracked.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        private WeakReference<Activity> _activity;

        public Activity Activity
        {
            get => _activity != null && _activity.TryGetTarget(out var a) ? a : null;
            set => _activity = new WeakReference<Activity>(value);
        }

        public void Init(Application application) => application.RegisterActivityLifecycleCallbacks(this);

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
    }
}
