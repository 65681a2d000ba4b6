/*
 * Serves as the launcher activity and as the target of view intents carrying .stm firmware files.
 * When opened by such an intent with a MIME type, it resolves services from SimpleIoc, runs the
 * firmware import and awaits it. In every case it then starts MainActivity and finishes itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Plugin.Permissions;
using Xamarin.Forms.Platform.Android;
using GalaSoft.MvvmLight.Ioc;
using Android.OS;
using Android.Runtime;
using RalmeRia.Services.Interfaces;
using RalmeRia.Droid.Services;
using RalmeRia.Common.Services;
using RalmeRia.Common;

namespace RalmeRia.Droid
{
    [Activity(
        Theme = "@style/SplashTheme",
        MainLauncher = true,
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        LaunchMode = LaunchMode.SingleTask
    )]
    // Note:
    // Also add a DataPathPattern if possible, otherwise after beginning with the local pattern all sub folders in Download will match
    [IntentFilter(new[] { global::Android.Content.Intent.ActionView }
      , DataSchemes = new[] { "content", "file" }
      , Categories = new[] { global::Android.Content.Intent.CategoryDefault }
      , DataMimeType = "application/octet-stream"
      , DataPathPattern = @".*\.stm"
  )]
    internal class SplashActivity : Activity
    {
        // OnCreate is a framework override, so it is async void. The import is awaited before
        // MainActivity is started.
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent.Action == global::Android.Content.Intent.ActionView)
            {
                
                // An intent without a MIME type is not imported, but it still falls through to
                // launching MainActivity.
                if (!String.IsNullOrEmpty(this.Intent.Type))
                {
                    // These services must already be registered in SimpleIoc.Default when this
                    // runs.
                    var storageService = SimpleIoc.Default.GetInstance<IStorageService>();
                    var dialogService = SimpleIoc.Default.GetInstance<INorvedexDialogService>();
                    var logger = SimpleIoc.Default.GetInstance<ILogger>();

                    var firmwareImporter = new FirmwareImporter(storageService, dialogService, logger);
                    await firmwareImporter.HandleIntentAsync(this, Intent);
                }
            }

            // Together with NoHistory, Finish keeps the splash out of the back stack, so Back from
            // MainActivity does not return here.
            StartActivity(typeof(MainActivity));
            Finish();
            return;
        }

        public override void OnRequestPermissionsResult(
         int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Permission results are forwarded to the Permissions plugin so its awaited requests
            // can complete, such as the storage permission asked for during a file import.
            PermissionsImplementation.Current.
            OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


    }
}
