/*
 * Page code-behind that binds to a view model from the app locator, initialised with one BLE GATT
 * device. Appearing subscribes the chart list's selection event and arms disconnection;
 * disappearing unsubscribes and disconnects all devices unless the flag was cleared meanwhile.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementOptiStarOverviewPage
    {
        public LineManagementOptiStarOverviewPage(IBleGattDevice gattDevice)
        {
            InitializeComponent();
            BindingContext = Vm;
            Vm.Initialize(gattDevice);
        }

        public LineManagementOptiStarOverviewViewModel Vm => App.Locator.LineManagementOptiStarOverview;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ChartList.ItemSelected += ChartListOnItemSelected;
            // Re-armed on each appearance; OnDisappearing disconnects only if the view model has
            // not cleared it by then.
            Vm.DisconnectOnNavigateAway = true;
            Vm.SelectedNavigationItem = null;
            await Vm.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing so repeated appearances never attach the
            // handler twice.
            ChartList.ItemSelected -= ChartListOnItemSelected;
            Vm.SelectedNavigationItem = null;
            if (Vm.DisconnectOnNavigateAway) await Vm.DisconnectFromAllDevicesAsync();
        }

        private void ChartListOnItemSelected(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
        {
            Vm.ListItemSelected();
        }
    }
}
