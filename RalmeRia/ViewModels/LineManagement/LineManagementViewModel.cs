/*
 * Extends the device list with a tap command that opens a line management overview for the tapped
 * entry, for one device or a whole group.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Windows.Input;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Services;
using RalmeRia.ViewModels.DeviceList;
using GalaSoft.MvvmLight.Views;
using ReactiveUI;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementViewModel : DeviceListViewModel
    {
        public LineManagementViewModel(INavigationService navigationService, IBleService bleService,
            INorvedexDialogService dialogService) : base(bleService, dialogService, navigationService)
        {
            ItemTapCommand = ReactiveCommand.Create<IDeviceListItem>(x =>
            {
                // A group passes all its devices to the multi-device overview. A single item
                // passes its one device, and Single() throws unless Devices holds exactly one.
                if (x is DeviceListItemGroup)
                {
                    _navigationService.NavigateTo("LineManagementMultiNavigationOverviewPage", x.Devices);
                }
                else
                {
                    _navigationService.NavigateTo("LineManagementOptiStarOverviewPage", x.Devices.Single());
                }
            });
        }

        public ICommand ItemTapCommand { get; }
    }
}
