/*
 * Shows the settings screen bound to the shared settings view model; on every appearance it loads
 * that model, then snapshots its current settings into OldSettings field by field.
 */
using RalmeRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            BindingContext = Vm;
        }

        public SettingsViewModel Vm => App.Locator.Settings;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Awaited first so the snapshot below captures the values that initialization loaded,
            // not earlier ones.
            await Vm.InitializeAsync();
            
            // Copies eight values into the existing OldSettings object, so later reassignments of
            // Settings properties leave the snapshot unchanged.
            Vm.OldSettings.Currency = Vm.Settings.Currency;
            Vm.OldSettings.PowderCostPerKilogram = Vm.Settings.PowderCostPerKilogram;
            Vm.OldSettings.SelectedItemAir = Vm.Settings.SelectedItemAir;
            Vm.OldSettings.SelectedItemWeight = Vm.Settings.SelectedItemWeight;
            Vm.OldSettings.GunElectrodeHolder = Vm.Settings.GunElectrodeHolder;
            Vm.OldSettings.GunNozzle = Vm.Settings.GunNozzle;
            Vm.OldSettings.PowderHose = Vm.Settings.PowderHose;
            Vm.OldSettings.InjectorInsertSleeve = Vm.Settings.InjectorInsertSleeve;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
