/*
 * Android application startup that maps shared service interfaces to Android implementations in
 * the Locator and then initializes the dialog and current-activity plugins with this application.
 */
using System;
using Acr.UserDialogs;
using Android.App;
using Android.Runtime;
using RalmeRia.Common;
using RalmeRia.Droid.Services;
using RalmeRia.Helpers;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using Plugin.CurrentActivity;

namespace RalmeRia.Droid
{
    [Application]
    public class MainApplication : Application
    {
        #region Constructors

        /// <summary>
        /// The Android runtime calls this constructor with the Java object handle and its ownership
        /// mode, both passed unchanged to the base class.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Methods

        public override void OnCreate()
        {
            base.OnCreate();

            // Services are registered first, before the plugin setup below.
            RegisterTypes();
            UserDialogs.Init(this);
            CrossCurrentActivity.Current.Init(this);
        }

        private void RegisterTypes()
        {
            // Each call pairs an interface with its Android implementation class in the shared
            // Locator instance.
            Locator.Instance.RegisterService<IVersionService, VersionService>();
            Locator.Instance.RegisterService<IStayActiveService, StayActiveService>();
            Locator.Instance.RegisterService<ILogger, AndroidLogger>();
            Locator.Instance.RegisterService<INativeFileService, NativeFileService>();
        }

        #endregion
    }
}
