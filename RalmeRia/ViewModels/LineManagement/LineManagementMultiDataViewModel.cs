/*
 * Lists a group of BLE devices and loads a lifetime productivity report for each one, showing
 * per-device hours and percentage plus averages for the group. Initialize copies the devices and
 * sets the title from the group of the first device. OnAppearingAsync, which Refresh also runs,
 * clears the rows and the running sums, then reads, adds up and disconnects the devices one at a
 * time. The averages are recomputed after each device that loads, so they change while loading
 * goes on. Selecting a row navigates to a single-device page with that row's device.
 */
using RalmeRia.Helpers;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Properties;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementMultiDataViewModel : BaseViewModel
    {
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        /// <summary>
        /// An array copy made in Initialize, so changes to the caller's sequence do not affect
        /// later loads.
        /// </summary>
        private IEnumerable<IBleGattDevice> _gattDevices;
        private bool _isBusy;
        private string _percentageProductiveHours;
        /// <summary>
        /// The running sums behind the averages; they are reset at the start of every load.
        /// </summary>
        private decimal _tmpPercentageHours;
        private double _tmpTotalHours;
        private string _totalProductiveHours;

        public LineManagementMultiDataViewModel(ILineManagementPageService lineManagementPageService, INavigationService navigationService, ILogger logger)
        {
            _lineManagementPageService = lineManagementPageService ?? throw new ArgumentNullException(nameof(lineManagementPageService));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            RefreshCommand = new RelayCommand(OnRefreshCommand, () => !IsBusy);
            Items = new ObservableCollection<MultiListItemViewModel>();
        }

        public RelayCommand RefreshCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                Set(ref _isBusy, value);
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        public string TotalProductiveHours
        {
            get { return _totalProductiveHours; }
            set => Set(ref _totalProductiveHours, value);
        }

        public string PercentageProductiveHours
        {
            get { return _percentageProductiveHours; }
            set => Set(ref _percentageProductiveHours, value);
        }


        public MultiListItemViewModel SelectedItem { get; set; }

        public ObservableCollection<MultiListItemViewModel> Items { get; set; }

        public bool DisconnectOnNavigateAway { get; set; }

        public void Initialize(IEnumerable<IBleGattDevice> devices)
        {
            _gattDevices = devices?.ToArray() ?? throw new ArgumentNullException(nameof(devices));
            // First throws if the sequence is empty, so a group needs at least one device.
            Title = string.Format(AppResourceStrings.Device_List_Item_Description, devices.First().Group);
        }

        private async void OnRefreshCommand()
        {
            await OnAppearingAsync();
        }

        public override async Task OnAppearingAsync()
        {
            IsBusy = true;
            Items.Clear();

            _tmpTotalHours = 0;
            _tmpPercentageHours = 0;

            PercentageProductiveHours = TotalProductiveHours = "-";

            foreach (var device in _gattDevices)
            {
                try
                {
                    // The report read connects, so an unreachable unit still gets its row and a notice.
                    var vm = new MultiListItemViewModel(device);

                    try
                    {
                        // The row is added before the report is read, so a device that fails still
                        // appears; UpdateTotals counts only the rows that loaded.
                        Items.Add(vm);
                        var report = await _lineManagementPageService.GetProductivityLifetimeReport(device);

                        // ActiveTime is taken as seconds and cast to int, which drops any
                        // fraction. Example: 45000 s gives 12.5 h.
                        var totalHours = TimeSpan.FromSeconds((int)report.ActiveTime).TotalHours;

                        // Rounded to one decimal place, so 12.36 h shows as "12.4".
                        vm.Hours = $"{Math.Round(totalHours, 1)}";

                        _tmpTotalHours += totalHours;

                        vm.Percentage = report.GetPercentageHours().ToString();
                        _tmpPercentageHours += report.GetPercentageHours();

                        // The current row has just been given Hours, so the count is at least 1
                        // and the division cannot be by zero.
                        UpdateTotals(Items.Count(x => x.Hours != null));
                    }
                    catch (Exception ex)
                    {
                        Messenger.Default.Send(new UserNotifyMessage("Error", $"Loading failed for device with ID [{device.Name}]", true));
                        // The row's busy flags are cleared, so a failed row stops showing loading.
                        vm.IsBusyHours = vm.IsBusyPercentage = false;
                        _logger.Warn($"Loading failed for device with ID [{device.Name}{Environment.NewLine}{ex.Message}]");
                    }
                    finally
                    {
                        // A failed device is disconnected too, so its connection does not stay open.
                        device.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the report read, such as in the row constructor or
                    // in Disconnect, so the loop goes on with the next device.
                    _logger.Warn(ex.ToString());
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// deviceCount is the number of rows that loaded. Example: 10 h and 20 h with a third row
        /// that failed give 15.
        /// </summary>
        void UpdateTotals(int deviceCount)
        {
            // Example: percentages of 40 and 60 over two loaded rows give 50.
            PercentageProductiveHours = Math.Round(_tmpPercentageHours / deviceCount, 1).ToString();
            TotalProductiveHours = Math.Round(_tmpTotalHours / deviceCount, 1).ToString();
        }

        public async void ItemSelected()
        {
            if (SelectedItem == null) return;

            // The page key and the row's device are passed to the navigation service; nothing
            // happens when no row is selected.
            _navigationService.NavigateTo("LineManagementOptiStarOverviewPage", SelectedItem.Device);
        }

        public async Task DisconnectFromAllDevicesAsync()
        {
            // Hands the disconnect off to the page service.
            await _lineManagementPageService.DisconnectFromAllDevicesAsync();
        }

    }
}
