// Stand-in for Mono.Android's Android.Content.Context: the base of activities and the application.
// An intent naming no activity of the app goes to another app: it is written as "[intent] ...",
// and that app covers the resumed activity until the user comes straight back from it.
using System;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => AppManifest.Package;

        public virtual void StartActivity(Intent intent)
        {
            if (intent.Component != null)
                ActivityThread.Launch(intent);
            else
            {
                Console.WriteLine($"[intent] {intent}");
                ActivityThread.CoverAndReturn();
            }
        }
    }
}
