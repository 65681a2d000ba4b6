/*
 * Builds the setup overview page for one BLE GATT device and passes that device to the page's view
 * model.
 */
using System;
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Setup
{

    public partial class SetupOverviewPage : ContentPageBase<SetupOverviewViewModel>
    {

        public SetupOverviewPage(IBleGattDevice bleGattDevice)
        {
            InitializeComponent();
            // A null device throws here, so the page is never built with an uninitialized view
            // model.
            ViewModel.Initialize(bleGattDevice ?? throw new ArgumentNullException(nameof(bleGattDevice)));
        }
    }
}
