/*
 * Passes a BLE GATT device to a view model taken from the app locator, binds the page to it, and
 * repeats its async setup on every appearance.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.Properties;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementMaintenanceCounterPage : ContentPage
    {
        public LineManagementMaintenanceCounterPage(IBleGattDevice gattDevice)
        {
            InitializeComponent();

            // The device is handed over before BindingContext is set, so the bindings first read a
            // view model that already holds it.
            Vm.Initialize(gattDevice);

            BindingContext = Vm;
        }

        private static LineManagementMaintenanceCounterViewModel Vm => App.Locator.LineManagementMaintenanceCounter;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, so returning to the page repeats the initialization.
            await Vm.InitializeAsync();
        }
    }
}
