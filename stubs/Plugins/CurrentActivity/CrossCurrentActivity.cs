// Stand-in for Plugin.CurrentActivity: follows the application's activity lifecycle and keeps
// the activity that was last created or resumed.
using Android.App;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity : Application.IActivityLifecycleCallbacks
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }

        public void Init(Application application)
        {
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity) => Activity = activity;

        public void OnActivityResumed(Activity activity) => Activity = activity;

        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                Activity = null;
        }
    }
}
