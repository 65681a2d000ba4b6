/*
 * Sets up the app at launch. The constructor registers the Syncfusion license, loads the
 * XAML-declared resources, starts App Center analytics and crash reporting, then shows MainPage
 * and ties its Detail navigation page to the navigation service. CreateNavService reuses any
 * INavigationService already in SimpleIoc's default container. Otherwise it builds one, maps
 * string keys to page types and registers it, so later App instances share one mapping. The
 * lifecycle hooks do nothing.
 */
using RalmeRia.Common;
using RalmeRia.Helpers;
using RalmeRia.Pages;
using RalmeRia.Pages.Service;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Pages.Setup;
using RalmeRia.Pages.Settings;
using RalmeRia.Services.Impl;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using RalmeRia.Pages.Application;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace RalmeRia
{
    public partial class App : Application
    {
        public App()
        {
            // License registration comes first, ahead of InitializeComponent and any page
            // construction.
            SyncfusionLicenseProvider.RegisterLicense("<syncfusion-license-key>");

            InitializeComponent();
            // One call passes the per-platform secrets and enables both the Analytics and Crashes
            // modules.
            AppCenter.Start("ios=<ios-app-secret>;android=<android-app-secret>",
                       typeof(Analytics), typeof(Crashes));

            var nav = CreateNavService();
            var mainPage = new MainPage();
            MainPage = mainPage;
            // The service is initialized only after MainPage is assigned, so it drives the Detail
            // stack of the page on screen. The `as` cast yields null if Detail is not a
            // NavigationPage.
            nav.Initialize(mainPage.Detail as NavigationPage);
        }


        private NorvedexNavigationService CreateNavService()
        {
            NorvedexNavigationService nav;
            if (SimpleIoc.Default.IsRegistered<INavigationService>())
            {
                // This cast holds only while the registered instance is a
                // NorvedexNavigationService.
                nav = (NorvedexNavigationService)SimpleIoc.Default.GetInstance<INavigationService>();
            }
            else
            {
                nav = new NorvedexNavigationService();
                // Each Configure pairs a navigation key with the page type to create. Most keys
                // are the class name via nameof, so navigating by nameof(SomePage) finds SomePage.
                nav.Configure(AppConstants.HomePage, typeof(MainPage));
                nav.Configure(nameof(ApplicationPage), typeof(ApplicationPage));
                nav.Configure(nameof(ApplicationDetailPage),typeof(ApplicationDetailPage));

                nav.Configure(nameof(LineManagementPage), typeof(LineManagementPage));
                nav.Configure(nameof(LineManagementOptiStarOverviewPage), typeof(LineManagementOptiStarOverviewPage));
                nav.Configure(nameof(LineManagementMultiDataPage), typeof(LineManagementMultiDataPage));
                nav.Configure(nameof(LineManagementMultiNavigationOverviewPage), typeof(LineManagementMultiNavigationOverviewPage));
                nav.Configure(nameof(LineManagementProductivityChartPage), typeof(LineManagementProductivityChartPage));
                nav.Configure(nameof(LineManagementPowderChartPage), typeof(LineManagementPowderChartPage));
                nav.Configure(nameof(LineManagementChartExportPage), typeof(LineManagementChartExportPage));
                nav.Configure(nameof(LineManagementPowdercostPerJobPage), typeof(LineManagementPowdercostPerJobPage));
                // This key comes from AppConstants rather than nameof, so callers must navigate
                // with AppConstants.LineManagementMaintenanceCountersPage.
                nav.Configure(AppConstants.LineManagementMaintenanceCountersPage, typeof(LineManagementMaintenanceCounterPage));
                nav.Configure(nameof(LineManagementMultiPowdercostPerJobPage), typeof(LineManagementMultiPowdercostPerJobPage));

                nav.Configure(nameof(ServicePage), typeof(ServicePage));
                // Setup
                nav.Configure(nameof(SetupPage), typeof(SetupPage));
                nav.Configure(nameof(SetupOverviewPage), typeof(SetupOverviewPage));
                nav.Configure(nameof(SetupFirmwarePage), typeof(SetupFirmwarePage));
                nav.Configure(nameof(GlossaryPage), typeof(GlossaryPage));
                nav.Configure(nameof(WebviewPage), typeof(WebviewPage));
                nav.Configure(nameof(SettingsPage), typeof(SettingsPage));
                nav.Configure(AppConstants.NorvedexContactPage, typeof(EditContactNorvedexPage));

                // The factory returns the same captured instance, so every GetInstance call yields
                // this one service.
                SimpleIoc.Default.Register<INavigationService>(() => nav);
            }

            return nav;
        }

        /// <summary>
        /// Each read forwards to Locator.Instance, so both names reach the same object.
        /// </summary>
        public static Locator Locator => Locator.Instance;

        /// <summary>
        /// All setup happens in the constructor, so start, sleep and resume add no work.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
