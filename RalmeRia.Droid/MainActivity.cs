/*
 * Hosts the Xamarin.Forms app in one Android activity and shows user notices and dialogs that are
 * posted through the MVVM Light messenger. Listeners are registered in OnResume and removed in
 * OnPause, so messages reach the activity only while it is in the foreground. Each message is
 * handed to a single DroidMessageHandler, which is created with the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using RalmeRia.Common.Messages;
using GalaSoft.MvvmLight.Messaging;
using Plugin.Permissions;
using RalmeRia.Droid.Services;

namespace RalmeRia.Droid
{
    [Activity(Label = "E-App", Icon = "@drawable/appicon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Theme = "@style/MainTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private readonly DroidMessageHandler _messageHandler;

        public MainActivity() : base()
        {
            _messageHandler = new DroidMessageHandler();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            TabLayoutResource = Resource.Layout.tabs;
            ToolbarResource = Resource.Layout.toolbar;

            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        protected override void OnResume()
        {
            base.OnResume();
            Messenger.Default.Register<UserNotifyMessage>(
                recipient: this,
                action: NotifyUser);

            Messenger.Default.Register<UserDialogMessage>(
                recipient: this,
                action: ShowUserDialog);
        }

        protected override void OnPause()
        {
            base.OnPause();
            Messenger.Default.Unregister<UserNotifyMessage>(
                recipient: this);

            Messenger.Default.Unregister<UserDialogMessage>(
                recipient: this);
        }

        private void NotifyUser(UserNotifyMessage unm)
        {
            // Messages can arrive off the UI thread, so the handler is pointed at this activity
            // and its UI work is queued with RunOnUiThread.
            _messageHandler.Context = this;
            RunOnUiThread(() => _messageHandler.ShowMessage(unm));
        }

        private void ShowUserDialog(UserDialogMessage udm)
        {
            _messageHandler.Context = this;
            RunOnUiThread(() => _messageHandler.ShowCancellableMessage(udm.Title, udm.Body, udm.OkAction, udm.CancelAction));
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Because ConfigurationChanges lists orientation and screen size, a rotation reaches
            // this method instead of recreating the activity, and the activity is forced back to
            // portrait.
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Permission results are forwarded to the Plugin.Permissions implementation so that
            // its pending permission requests can complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
