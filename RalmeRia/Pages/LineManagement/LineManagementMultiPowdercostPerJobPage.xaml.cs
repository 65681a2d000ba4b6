/*
 * Shows a page bound to a shared view model, which receives the BLE GATT devices at construction.
 * Each time the page appears it resets the job display and runs the model's appearing logic; when
 * it disappears it disconnects all devices. A view-model flag skips both steps while an external
 * email app is open.
 */
using System;
using System.Collections.Generic;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementMultiPowdercostPerJobPage : ContentPage
    {
        public LineManagementMultiPowdercostPerJobPage(IEnumerable<RalmeRia.Ble.Interfaces.IBleGattDevice> gattDevices)
        {
            InitializeComponent();
            BindingContext = Vm;

            Vm.Initialize(gattDevices);
        }

        private static LineManagementMultiPowdercostPerJobViewModel Vm => App.Locator.LineManagementMultiPowdercostPerJob;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Vm.ExternalEmailAppOpened)
            {
                // The flag is cleared here, so the next appearance resets and reloads as usual.
                Vm.ExternalEmailAppOpened = false;
                return;
            }
            Vm.ResetJobDisplay();

            await Vm.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The flag is left set so devices stay connected while the email app is in front.
            if (Vm.ExternalEmailAppOpened) { return; }
            await Vm.DisconnectFromAllDevicesAsync();
        }


        private async void StartStopButton_OnClicked(object sender, EventArgs e)
        {
            // Only plays a pulse: scale to 1.2, then back to 1, taking 50 ms for each step.
            await StartStopButton.ScaleTo(1.2, 50);
            await StartStopButton.ScaleTo(1, 50);
        }
    }
}
