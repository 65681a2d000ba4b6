/*
 * Fills SimpleIoc.Default once, when Instance is first touched. It pairs nine service interfaces
 * with their implementations and registers the view models by their concrete types. SimpleIoc
 * caches one default instance per registered type, so each property getter here returns the same
 * object on every call. Code that resolves from SimpleIoc.Default directly, such as
 * ContentPageBase, works only after this registration has run.
 */
using GalaSoft.MvvmLight.Ioc;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Services;
using RalmeRia.Services;
using RalmeRia.Services.Impl;
using RalmeRia.Services.Implementations;
using RalmeRia.Services.Interfaces;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.Application;
using RalmeRia.ViewModels.LineManagement;
using RalmeRia.ViewModels.Service;
using RalmeRia.ViewModels.Setup;

namespace RalmeRia.Helpers
{
    /// <summary>
    /// Registers the shared services and view models in SimpleIoc.Default; every view model is a
    /// single instance shared by all pages that read it.
    /// </summary>
    public class Locator
    {
        /// <summary>
        /// The static initializer runs the private constructor when the type is first used, so all
        /// registrations happen before Instance is returned.
        /// </summary>
        public static Locator Instance { get; } = new Locator();

        private Locator()
        {
            // These registrations create no objects. SimpleIoc builds an implementation at its
            // first GetInstance and fills constructor parameters, such as ApplicationPageService's
            // dialog and storage services, from other registrations. Every dependency must
            // therefore be registered before anything is resolved.
            RegisterService<IBleService, BleService>();
            RegisterService<IStorageService, StorageService>();
            RegisterService<IPermissionService, PermissionService>();
            RegisterService<INorvedexDialogService, NorvedexDialogService>();
            RegisterService<ILineManagementPageService, LineManagementPageService>();
            RegisterService<ISetupPageService, SetupPageService>();
            RegisterService<IApplicationPageService, ApplicationPageService>();
            RegisterService<IGlossaryService, GlossaryService>();
            RegisterService<IChartReportService, ChartReportService>();

            // Registered without an interface, so they are resolved by their concrete type, as
            // ContentPageBase<T> does with its type argument.
            Register<HomeViewModel>();
            Register<SideNavigationViewModel>();
            Register<SettingsViewModel>();
            Register<EditContactNorvedexViewModel>();
            Register<ServiceViewModel>();
            Register<ServiceWebviewViewModel>();
            Register<GlossaryViewModel>();
            Register<ApplicationViewModel>();
            Register<ApplicationDetailViewModel>();
            Register<LineManagementViewModel>();
            Register<LineManagementOptiStarOverviewViewModel>();
            Register<LineManagementMultiNavigationOverviewViewModel>();
            Register<LineManagementMultiDataViewModel>();
            Register<LineManagementMultiPowdercostPerJobViewModel>();
            Register<LineManagementProductivityChartViewModel>();
            Register<LineManagementPowderChartViewModel>();
            Register<LineManagementChartExportViewModel>();
            Register<LineManagementPowdercostPerJobViewModel>();
            Register<LineManagementMaintenanceCounterViewModel>();
            Register<SetupViewModel>();
            Register<SetupOverviewViewModel>();
            Register<SetupFirmwareViewModel>();
        }

        /// <summary>
        /// Public, unlike Register&lt;T&gt;, so code outside this class can add
        /// interface-to-implementation pairs.
        /// </summary>
        public void RegisterService<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface
        {
            SimpleIoc.Default.Register<TInterface, TImpl>();
        }

        private static void Register<T>() where T : class
        {
            SimpleIoc.Default.Register<T>();
        }

        /// <summary>
        /// GetInstance without a key returns the default cached instance, creating it on the first
        /// call.
        /// </summary>
        private static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        /// <summary>
        /// Only some of the registered view models have a property here. Others, such as
        /// ApplicationViewModel or SetupViewModel, are reached through the container by the pages'
        /// base class.
        /// </summary>
        public HomeViewModel Home => Get<HomeViewModel>();
        public SideNavigationViewModel SideNavigation => Get<SideNavigationViewModel>();
        public SettingsViewModel Settings => Get<SettingsViewModel>();
        public EditContactNorvedexViewModel EditContactNorvedex => Get<EditContactNorvedexViewModel>();
        public ServiceViewModel Service => Get<ServiceViewModel>();
        public ServiceWebviewViewModel ServiceWebview => Get<ServiceWebviewViewModel>();
        public GlossaryViewModel Glossary => Get<GlossaryViewModel>();
        public LineManagementOptiStarOverviewViewModel LineManagementOptiStarOverview => Get<LineManagementOptiStarOverviewViewModel>();
        public LineManagementMultiNavigationOverviewViewModel LineManagementMultiNavigationOverview => Get<LineManagementMultiNavigationOverviewViewModel>();
        public LineManagementMultiPowdercostPerJobViewModel LineManagementMultiPowdercostPerJob => Get<LineManagementMultiPowdercostPerJobViewModel>();
        public LineManagementProductivityChartViewModel LineManagementProductivityChart => Get<LineManagementProductivityChartViewModel>();
        public LineManagementPowderChartViewModel LineManagementPowderChart => Get<LineManagementPowderChartViewModel>();
        public LineManagementPowdercostPerJobViewModel LineManagementPowdercostPerJob => Get<LineManagementPowdercostPerJobViewModel>();
        public LineManagementMaintenanceCounterViewModel LineManagementMaintenanceCounter => Get<LineManagementMaintenanceCounterViewModel>();
    }
}
