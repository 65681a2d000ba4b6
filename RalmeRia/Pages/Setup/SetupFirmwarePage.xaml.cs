/*
 * Builds the firmware setup page's controls, then passes the given BLE GATT device to the page's
 * view model.
 */
using RalmeRia.Ble.Interfaces;

using Xamarin.Forms;

namespace RalmeRia.Pages.Setup
{
    using RalmeRia.ViewModels.Setup;

    public partial class SetupFirmwarePage : ContentPageBase<SetupFirmwareViewModel>
    {
        public SetupFirmwarePage(IBleGattDevice device)
        {
            InitializeComponent();

            ViewModel.Initialize(device);
        }
    }
}
