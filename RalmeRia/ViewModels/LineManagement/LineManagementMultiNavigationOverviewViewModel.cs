/*
 * Offers a two-entry menu for a device group, with data and cost per job, and navigates to the
 * chosen page with the group's devices. Initialize stores the devices and sets the title from the
 * group of the first device. ListItemSelected passes an array of those devices to the selected
 * page's key on the main thread.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementMultiNavigationOverviewViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private NavigationItemViewModel _selectedNavigationItem;
        private IEnumerable<IBleGattDevice> _devices;

        public LineManagementMultiNavigationOverviewViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // Each entry pairs a display text with the page key that NavigateTo receives.
            ListItems = new List<NavigationItemViewModel>
            {
                new NavigationItemViewModel(AppResourceStrings.OptiStar_Data, "LineManagementMultiDataPage"),
                new NavigationItemViewModel(AppResourceStrings.Cost_Per_Job, "LineManagementMultiPowdercostPerJobPage"),
            };
        }

        public NavigationItemViewModel SelectedNavigationItem
        {
            get => _selectedNavigationItem;
            set => Set(ref _selectedNavigationItem, value);
        }

        public List<NavigationItemViewModel> ListItems { get; set; }

        public void Initialize(IEnumerable<IBleGattDevice> devices)
        {
            _devices = devices ?? throw new System.ArgumentNullException(nameof(devices));
            // First throws if the sequence is empty.
            Title = string.Format(AppResourceStrings.Device_List_Item_Description, devices.First().Group);
        }

        public void ListItemSelected()
        {
            if (SelectedNavigationItem == null) return;

            // The lambda reads SelectedNavigationItem when it runs on the main thread, not when it
            // is queued, so a later change of selection decides the target.
            Device.BeginInvokeOnMainThread(() =>
            {
                _navigationService.NavigateTo(SelectedNavigationItem.NavigationIdentifier, _devices.ToArray());
            });
        }
    }
}
