/*
 * Shows lifetime coating time for one device and lists the detail pages that can be opened for it.
 * Initialize must run with the device before the page appears. OnAppearingAsync then connects to
 * that device and reads its lifetime productivity report through the page service. On failure it
 * clears the busy flag, logs, sends a user warning and goes back, all on the main thread.
 * Selecting a list entry opens that entry's page with the same device and clears
 * DisconnectOnNavigateAway.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Properties;
using RalmeRia.Services;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementOptiStarOverviewViewModel : BaseViewModel
    {
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        private bool _isBusy;
        private string _coatingTimePercent;
        private NavigationItemViewModel _selectedNavigationItem;
        private string _coatingTimeHours;
        private IBleGattDevice _gattDevice;

        public LineManagementOptiStarOverviewViewModel(ILineManagementPageService lineManagementPageService, INavigationService navigationService, ILogger logger)
        {
            _lineManagementPageService = lineManagementPageService;
            _navigationService = navigationService;
            _logger = logger;
            // Each entry pairs a display string with the navigation key that ListItemSelected
            // passes to NavigateTo.
            ListItems = new List<NavigationItemViewModel>
            {
                new NavigationItemViewModel(AppResourceStrings.Productivity, "LineManagementProductivityChartPage"),
                new NavigationItemViewModel(AppResourceStrings.Powder, "LineManagementPowderChartPage"),
                new NavigationItemViewModel(AppResourceStrings.Cost_Per_Job, "LineManagementPowdercostPerJobPage"),
                new NavigationItemViewModel(AppResourceStrings.Maintenance_Counter, "LineManagementMaintenanceCountersPage"),
                new NavigationItemViewModel(AppResourceStrings.Export_Statistics, "LineManagementChartExportPage")
            };
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public string CoatingTimeHours
        {
            get => _coatingTimeHours;
            set => Set(ref _coatingTimeHours, value);
        }

        public string CoatingTimePercent
        {
            get => _coatingTimePercent;
            set => Set(ref _coatingTimePercent, value);
        }

        public NavigationItemViewModel SelectedNavigationItem
        {
            get => _selectedNavigationItem;
            set => Set(ref _selectedNavigationItem, value);
        }

        public List<NavigationItemViewModel> ListItems { get; }
        /// <summary>
        /// ListItemSelected clears this before opening a detail page. Nothing in this class sets it
        /// to true.
        /// </summary>
        public bool DisconnectOnNavigateAway { get; set; }

        public void Initialize(IBleGattDevice bleGattDevice)
        {
            // A null device throws here, before any later Connect call can use it.
            _gattDevice = bleGattDevice ?? throw new ArgumentNullException(nameof(bleGattDevice));
            Title = bleGattDevice.Name;
        }

        public override async Task OnAppearingAsync()
        {
            try
            {
                // These dashes stay on screen until the report arrives, and remain if loading
                // fails.
                CoatingTimePercent = "-";
                CoatingTimeHours = "-";

                IsBusy = true;
                // Connect returns an observable. ToTask awaits it, so a failed connection throws
                // into the catch below.
                await _gattDevice.Connect().ToTask();

                var productivityDataStruct = await _lineManagementPageService.GetProductivityLifetimeReport(_gattDevice);

                // ActiveTime counts whole seconds; 9000 seconds becomes 2.5 hours.
                var timeInHours = TimeSpan.FromSeconds((int)productivityDataStruct.ActiveTime).TotalHours;
                // The hours are rounded to one decimal, so 2.46 hours shows as 2.5. Interpolation
                // formats the number with the current culture.
                CoatingTimeHours = $"{Math.Round(timeInHours, 1)}";
                CoatingTimePercent = productivityDataStruct.GetPercentageHours().ToString();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // The catch can run after awaits, so bound state, messaging and navigation are
                // marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    _logger.Warn($"Failed to initialize view.{Environment.NewLine}{ex.Message}");
                    Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to initialize view.", true));
                    _navigationService.GoBack();
                });
            }
        }

        /// <summary>
        /// Keeps the busy indicator on while the page service disconnects every device.
        /// </summary>
        public async Task DisconnectFromAllDevicesAsync()
        {
            IsBusy = true;
            await _lineManagementPageService.DisconnectFromAllDevicesAsync();
            IsBusy = false;
        }

        public void ListItemSelected()
        {
            // Nothing happens when no entry is selected.
            if (SelectedNavigationItem == null)
            {
                return;
            }

            // SelectedNavigationItem is read inside the callback, so navigation uses its value at
            // the time the callback runs.
            Device.BeginInvokeOnMainThread(() =>
            {
                DisconnectOnNavigateAway = false;
                _navigationService.NavigateTo(SelectedNavigationItem.NavigationIdentifier, _gattDevice);
            });
        }
    }
}
