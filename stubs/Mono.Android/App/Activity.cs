// Stand-in for Mono.Android's Android.App.Activity: a screen whose lifecycle ActivityThread runs
// on the main thread.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : Context
    {
        public Application Application => Application.Context as Application;

        public Intent Intent { get; set; }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void Finish()
        {
            IsFinishing = true;
            ActivityThread.Finish(this);
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// An override that skips base.OnCreate goes unnoticed in this stub, while Android throws
        /// SuperNotCalledException; here the base call is also what reports the creation to
        /// registered callbacks.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Notify(c => c.OnActivityCreated(this));

        protected virtual void OnResume() => Application?.Notify(c => c.OnActivityResumed(this));

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy() => Application?.Notify(c => c.OnActivityDestroyed(this));

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformDestroy() => OnDestroy();
    }
}
