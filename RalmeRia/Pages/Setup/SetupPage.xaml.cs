using System;
using RalmeRia.Ble;
using RalmeRia.ViewModels.Ble;
using RalmeRia.ViewModels.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Setup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupPage : ContentPageBase<SetupViewModel>
    {
        public SetupPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A context action of a paired row: the row's unit goes to the group the item carries.
        /// </summary>
        private async void OnGroupClicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            await ViewModel.SetGroupAsync((BleDeviceViewModel)menuItem.BindingContext, (DeviceGroup)menuItem.CommandParameter);
        }
    }
}
