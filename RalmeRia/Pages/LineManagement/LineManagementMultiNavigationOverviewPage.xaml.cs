/*
 * Shows a navigation list for several BLE devices, backed by a view model from the locator that
 * the constructor seeds with those devices. Item selection is forwarded to the view model only
 * while the page is visible, and the selection is reset each time the page appears.
 */
using System.Collections.Generic;
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LineManagementMultiNavigationOverviewPage
{
    private LineManagementMultiNavigationOverviewViewModel Vm => Helpers.Locator.Instance.LineManagementMultiNavigationOverview;

    public LineManagementMultiNavigationOverviewPage(IEnumerable<IBleGattDevice> devices)
    {
        InitializeComponent();

        BindingContext = Vm;
        Vm.Initialize(devices);
    }

    private void NavigationList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        Vm.ListItemSelected();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reset before the handler is attached, so any selection change this causes does not call
        // ListItemSelected.
        Vm.SelectedNavigationItem = null;
        NavigationList.ItemSelected += NavigationList_OnItemSelected;
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Detaching here keeps OnAppearing from subscribing the handler a second time.
        NavigationList.ItemSelected -= NavigationList_OnItemSelected;
    }
}
