/*
 * Scans for nearby BLE devices and fills Items with those that have local pairing data, one entry
 * per device Id. A scan starts whenever the page appears or the user refreshes. Each start first
 * disposes the previous subscription and clears Items. Disappearing does the same without starting
 * a new scan. IsScanning follows the live subscription, and IsRefreshing disables RefreshCommand
 * during a refresh. The services are exposed to subclasses as protected fields.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Services;
using RalmeRia.Properties;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace RalmeRia.ViewModels.DeviceList
{
    public class DeviceListViewModel : BaseViewModel
    {
        protected readonly IBleService _bleService;
        protected readonly INavigationService _navigationService;
        protected readonly INorvedexDialogService _dialogService;
        private IDisposable _scan;
        private bool _isRefreshing;
        private bool _isScanning;

        public ObservableDeviceAndGroupCollection Items { get; } = new ObservableDeviceAndGroupCollection();

        public DeviceListViewModel(
            IBleService bleService,
            INorvedexDialogService dialogService,
            INavigationService navigationService)
        {
            _bleService = bleService ?? throw new ArgumentNullException(nameof(bleService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

            // The can-execute check blocks a second refresh while one runs. The IsRefreshing
            // setter calls RaiseCanExecuteChanged so the command state follows.
            RefreshCommand = new RelayCommand(Refresh, () => !IsRefreshing);
            Title = AppResourceStrings.Device_List_Title;
        }

        public RelayCommand RefreshCommand { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                // Returning early skips RaiseCanExecuteChanged when the value is unchanged.
                if (value == _isRefreshing)
                {
                    return;
                }

                Set(ref _isRefreshing, value);
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsScanning
        {
            get => _isScanning;
            private set => Set(ref _isScanning, value);
        }

        public override async Task OnAppearingAsync()
        {
            StopScan();
            Items.Clear();
            await StartScanAsync();
        }

        public override Task OnDisappearingAsync()
        {
            StopScan();
            Items.Clear();
            return Task.FromResult(true);
        }

        /// <summary>
        /// This is async void because RelayCommand takes an Action. IsRefreshing clears once
        /// StartScanAsync returns, which is when the subscription is set up, not when scanning
        /// ends.
        /// </summary>
        private async void Refresh()
        {
            IsRefreshing = true;
            StopScan();
            Items.Clear();
            await StartScanAsync();
            IsRefreshing = false;
        }

        private async Task StartScanAsync()
        {
            IsScanning = true;
            var observable = await _bleService.SearchNearbyOptiStarsAsync();
            // The chain keeps paired devices, drops repeats by Id and moves notifications to the
            // main thread before Items is touched. On an error, the message is shown and the page
            // goes back. Finally also clears IsScanning when the subscription is disposed.
            _scan = observable.Where(x => x.HasLocalPairingData)
                .Distinct(x => x.Id)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Finally(() => IsScanning = false)
                .Subscribe(x => Items.Add(x),
                    async ex =>
                    {
                        await _dialogService.AlertAsync(ex.Message);
                        _navigationService.GoBack();
                    },
                    () => IsScanning = false);
        }

        private void StopScan()
        {
            // _scan is null before the first scan, hence the null check. Disposing stops further
            // devices from arriving.
            _scan?.Dispose();
        }
    }
}
