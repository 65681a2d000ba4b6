/*
 * Home screen commands that navigate to four pages by key. Each command sets IsNavigating, which
 * disables all four through CanNavigate until the navigation call has been queued, so repeated
 * taps cannot start overlapping navigations. Navigation waits 200 ms and then hands NavigateTo to
 * the main thread. The view model also exposes disconnecting every BLE device through the BLE
 * service.
 */
using System;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;


namespace RalmeRia.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IBleService _bleService;

        private bool _isNavigating;

        public HomeViewModel(INavigationService navigationService, IBleService bleService)
        {
            _navigationService = navigationService;
            _bleService = bleService;

            NavigateToApplicationCommand = new RelayCommand(OnNavigateToApplication, CanNavigate);
            NavigateToLineManagementCommand = new RelayCommand(OnNavigateToLineManagement, CanNavigate);
            NavigateToSetupCommand = new RelayCommand(OnNavigateToSetup, CanNavigate);
            NavigateToServiceCommand = new RelayCommand(OnNavigateToService, CanNavigate);
        }

        public RelayCommand NavigateToApplicationCommand { get; }

        public RelayCommand NavigateToLineManagementCommand { get; }

        public RelayCommand NavigateToSetupCommand { get; }

        public RelayCommand NavigateToServiceCommand { get; }

        public bool IsNavigating
        {
            get => _isNavigating;
            set
            {
                // Makes all four commands re-check CanNavigate, so bound buttons enable and
                // disable together.
                Set(ref _isNavigating, value);
                NavigateToApplicationCommand.RaiseCanExecuteChanged();
                NavigateToLineManagementCommand.RaiseCanExecuteChanged();
                NavigateToSetupCommand.RaiseCanExecuteChanged();
                NavigateToServiceCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanNavigate()
        {
            return !IsNavigating;
        }

        internal async void OnNavigateToService()
        {
            IsNavigating = true;
            await Navigate("ServicePage");
            // Cleared once Navigate returns, which is when NavigateTo has been queued, not
            // necessarily when the page is shown.
            IsNavigating = false;
        }

        internal async void OnNavigateToSetup()
        {
            IsNavigating = true;
            await Navigate("SetupPage");
            IsNavigating = false;
        }

        internal async void OnNavigateToLineManagement()
        {
            IsNavigating = true;
            await Navigate("LineManagementPage");
            IsNavigating = false;
        }

        internal async void OnNavigateToApplication()
        {
            IsNavigating = true;
            await Navigate("ApplicationPage");
            IsNavigating = false;
        }

        internal async Task Navigate(string navigationKey)
        {
            // Fixed 200 ms pause during which the commands stay disabled.
            await Task.Delay(200);
            // Queued on the UI thread, and this method does not wait for it to run.
            Device.BeginInvokeOnMainThread(() => { _navigationService.NavigateTo(navigationKey); });
        }

        public async Task DisconnectAllDevices()
        {
            await _bleService.DisconnectFromAllDevicesAsync();
        }
    }
}
