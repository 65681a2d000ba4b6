// Stand-in for Android's activity manager and ActivityThread: on the main looper it creates the
// activity an intent names (OnCreate, then OnResume after pausing the one resumed before) and
// finishes activities (OnPause, OnDestroy, then the one below resumes); another app's activity
// pauses the resumed one, which resumes when the user comes back.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class ActivityThread
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static Looper _looper;

        public static Activity Resumed { get; private set; }

        // The activities not yet destroyed, the top last.
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Stack)
                    return Stack.ToArray();
            }
        }

        internal static void Launch(Intent intent) => Post(() =>
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component, nonPublic: true);
            activity.Intent = intent;
            Pause();
            lock (Stack)
                Stack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing)
                Resume(activity);
        });

        internal static void Finish(Activity activity) => Post(() =>
        {
            lock (Stack)
                if (!Stack.Remove(activity))
                    return;
            if (Resumed == activity)
                Pause();
            activity.PerformDestroy();
            Activity top = null;
            lock (Stack)
                if (Stack.Count > 0)
                    top = Stack[Stack.Count - 1];
            if (Resumed == null && top != null)
                Resume(top);
        });

        internal static void CoverAndReturn() => Post(() =>
        {
            var activity = Resumed;
            Pause();
            if (activity != null && !activity.IsFinishing)
                Resume(activity);
        });

        private static void Post(Action action)
        {
            lock (Stack)
            {
                // A new main looper means a new start of the app: the old activities are gone.
                if (_looper != Looper.MainLooper)
                {
                    Stack.Clear();
                    Resumed = null;
                    _looper = Looper.MainLooper;
                }
            }
            new Handler(Looper.MainLooper).Post(action);
        }

        private static void Pause()
        {
            Resumed?.PerformPause();
            Resumed = null;
        }

        private static void Resume(Activity activity)
        {
            Resumed = activity;
            activity.PerformResume();
        }
    }
}
