// Stand-in for Mono.Android's Android.App.Application: the process-wide application object,
// which tells registered callbacks about its activities' lifecycle.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public static Android.Content.Context Context { get; private set; }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        internal void Notify(Action<IActivityLifecycleCallbacks> call) => _callbacks.ForEach(call);

        /// <summary>
        /// Only created, resumed and destroyed are here; Android's interface also has started,
        /// paused, stopped and save-instance-state callbacks.
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityDestroyed(Activity activity);
        }
    }
}
