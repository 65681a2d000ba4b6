/*
 * Device list screen that reuses the base list behaviour. Tapping an item navigates to the detail
 * page by its key and passes that item's devices as the navigation parameter.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Services;
using RalmeRia.ViewModels.DeviceList;
using GalaSoft.MvvmLight.Views;
using System.Windows.Input;
using ReactiveUI;

namespace RalmeRia.ViewModels.Application
{
    public class ApplicationViewModel : DeviceListViewModel
    {
        public ApplicationViewModel(INavigationService navigationService, IBleService bleService, INorvedexDialogService dialogService)
            : base(bleService, dialogService, navigationService)
        {
            ItemTapCommand = ReactiveCommand.Create<IDeviceListItem>(x => _navigationService.NavigateTo("ApplicationDetailPage", x.Devices));
        }

        public ICommand ItemTapCommand { get; }
    }
}
