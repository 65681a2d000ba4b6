/*
 * Keeps the screen on by setting the KeepScreenOn flag on the current activity's window;
 * RestoreDefaults clears that flag again.
 */
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using Xamarin.Forms;
using Android.Views;
using Plugin.CurrentActivity;

namespace RalmeRia.Droid.Services
{
    public class StayActiveService : IStayActiveService
    {
        public void KeepAppActive()
        {
            // When there is no current activity or window, both methods do nothing.
            var window = CrossCurrentActivity.Current?.Activity?.Window;
            window?.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
        }

        public void RestoreDefaults()
        {
            var window = CrossCurrentActivity.Current?.Activity?.Window;
            window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
