/*
 * Drives the detail page for one device or a group of devices. Initialize must run first: it
 * stores the devices and sets the title, and the later lifecycle calls read that list. On
 * appearing, the view model subscribes to refresh messages and loads the rows from the application
 * page service. On disappearing, it unsubscribes and disconnects each device. IsBusy blocks
 * RefreshCommand while a load runs, and CheckPowerboostCommand combines a toggle value with what
 * the first voltage row reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Ble.Messages;
using RalmeRia.Common;
using RalmeRia.Common.Extensions;
using RalmeRia.Common.Services;
using RalmeRia.Common.Utils;
using RalmeRia.Properties;
using RalmeRia.Services;
using RalmeRia.ViewModels.DeviceList;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.Application
{
    public class ApplicationDetailViewModel: BaseViewModel
    {
        private readonly IApplicationPageService _applicationPageService;
        private readonly INavigationService _navigationService;
        private readonly INorvedexDialogService _dialogService;
        private readonly ILogger _logger;
        private IList<IBleGattDevice> _devices;
        private bool _displayPowerboost;
        private bool _isBusy;

        public ApplicationDetailViewModel(IApplicationPageService applicationPageService, INavigationService navigationService, INorvedexDialogService dialogService, ILogger logger)
        {
            _applicationPageService = applicationPageService ?? throw new ArgumentNullException(nameof(applicationPageService));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ApplicationDetailList = new ObservableCollection<ApplicationDetailListItemViewModel>();
            RefreshCommand = new AsyncRelayCommand(LoadData, () => !IsBusy);
            CheckPowerboostCommand = new RelayCommand<bool>(hasPowerboostValue =>
            {
                // Shown only when the argument is true and the loaded rows support it; before any
                // rows load, SupportsPowerboost is false.
                DisplayPowerboost = hasPowerboostValue && SupportsPowerboost;
            });
        }

        public ObservableCollection<ApplicationDetailListItemViewModel> ApplicationDetailList { get; }
        public RelayCommand RefreshCommand { get; }
        public RelayCommand<bool> CheckPowerboostCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                Set(ref _isBusy, value);
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Reads only the first voltage row; with none loaded the result is false.
        /// </summary>
        public bool SupportsPowerboost => ApplicationDetailList.OfType<VoltageListItemViewModel>().FirstOrDefault()?.SupportsPowerboost ?? false;

        public bool DisplayPowerboost
        {
            get => _displayPowerboost;
            protected set => Set(ref _displayPowerboost, value);
        }

        public void Initialize(IEnumerable<IBleGattDevice> devices)
        {
            ApplicationDetailList.Clear();
            // A null sequence throws; an empty one passes here but then fails on the index in the
            // next line.
            _devices = devices?.ToList() ?? throw new ArgumentNullException(nameof(devices));
            // Example: one device shows its own name, while three devices show the group
            // description built from the first device's group.
            Title = _devices.Count == 1 ? _devices[0].Name : string.Format(AppResourceStrings.Device_List_Item_Description, _devices[0].Group);
        }

        public override async Task OnAppearingAsync()
        {
            Messenger.Default.Register<RefreshMessage>(this, RefreshMessageReceived);
            await LoadData();
        }

        public override Task OnDisappearingAsync()
        {
            Messenger.Default.Unregister<RefreshMessage>(this, RefreshMessageReceived);

            foreach (var device in _devices)
            {
                device.Disconnect();
            }
            return Task.FromResult(true);
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;

                // All devices are grouped under the first device's group, and only that first
                // device is connected before the rows are requested.
                var grp = new DeviceListItemGroup(_devices.First().Group, _devices);

                await _devices.First().Connect().ToTask();

                var items = await _applicationPageService.GetListViewItems(grp);

                // Cleared only after the new rows arrive, so a failed load leaves the previous
                // rows in place.
                ApplicationDetailList.Clear();

                foreach (var item in items)
                    ApplicationDetailList.Add(item);
            }
            catch (Exception e)
            {
                // Failures are logged and shown to the user instead of propagating, and the
                // finally block still clears IsBusy so refreshing is allowed again.
                _logger.Warn($"Loading of ApplicationPage failed.{Environment.NewLine}[{e}]");
                await _dialogService.AlertAsync(e.Message, AppResourceStrings.Error_Loading_Failed);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// async void because it is a messenger callback; the awaited InitializeAsync comes from
        /// the base class.
        /// </summary>
        private async void RefreshMessageReceived(RefreshMessage obj)
        {
            await InitializeAsync();
        }
    }
}
