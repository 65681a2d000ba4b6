using System;
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;

namespace RalmeRia.Pages.LineManagement
{
    public partial class LineManagementPowdercostPerJobPage : ContentPage
    {
        public LineManagementPowdercostPerJobPage(IBleGattDevice gattDevice)
        {
            InitializeComponent();

            // The view model comes from the shared App.Locator rather than being created per page,
            // so a new page re-initializes that same instance with this device.
            BindingContext = Vm;
            Vm.Initialize(gattDevice);
        }

        static LineManagementPowdercostPerJobViewModel Vm => App.Locator.LineManagementPowdercostPerJob;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clears the job display synchronously before awaiting OnAppearingAsync.
            Vm.ResetJobDisplay();
            await Vm.OnAppearingAsync();
        }

        async void StartStopButton_OnClicked(object sender, EventArgs e)
        {
            // Grows the button to 120% over 50 ms, then shrinks it back over another 50 ms.
            await StartStopButton.ScaleTo(1.2, 50);
            await StartStopButton.ScaleTo(1, 50);
        }
    }
}
