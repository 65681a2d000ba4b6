/*
 * Scans for nearby devices, lists them in an unpaired group or in one group per paired device
 * group, and pairs or opens a device when one is selected. The scan subscription adds each new
 * device to its group on the UI thread, and a group enters the bound OptiStars list with its first
 * device and leaves it when it empties. Appearing and refresh stop the scan, clear all groups and
 * scan again, while disappearing only stops and clears. A one-slot semaphore lets one pairing run
 * at a time and makes the page events skip while a pairing runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Common.DataTypes;
using RalmeRia.Common.Extensions;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.ViewModels.Ble;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ReactiveUI;
using Xamarin.Essentials;
using RalmeRia.Services;
using RalmeRia.Properties;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace RalmeRia.ViewModels.Setup
{
    public class SetupViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ISetupPageService _setupPageService;
        private readonly INorvedexDialogService _norvedexDialogService;
        private bool _isRefreshing;
        private bool _isScanning;
        /// <summary>
        /// Subscription of the running scan; disposing it ends the scan and, through Finally,
        /// clears IsScanning.
        /// </summary>
        private IDisposable _scan;

        private readonly ItemGroup<BleDeviceViewModel> _unpairedDevices =
            new ItemGroup<BleDeviceViewModel>(AppResourceStrings.Setup_Page_Device_Group_Unpaired);

        /// <summary>
        /// Holds one group per DeviceGroup value, filled in the constructor, so the indexer in
        /// GetItemGroupForOptiStar finds every defined value.
        /// </summary>
        private readonly IDictionary<RalmeRia.Ble.DeviceGroup, ItemGroup<BleDeviceViewModel>> _pairedDeviceGroups;
        /// <summary>
        /// A count of 1 lets one pairing run at a time, and a CurrentCount of 0 tells the page
        /// events that a pairing holds it.
        /// </summary>
        private readonly SemaphoreSlim _pairingSemaphore = new SemaphoreSlim(1, 1);

        public SetupViewModel(INavigationService navigationService,
            ISetupPageService setupPageService,
            INorvedexDialogService norvedexDialogService)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _setupPageService = setupPageService ?? throw new ArgumentNullException(nameof(setupPageService));
            _norvedexDialogService = norvedexDialogService ?? throw new ArgumentNullException(nameof(norvedexDialogService));
            OptiStars = new System.Collections.ObjectModel.ObservableCollection<ItemGroup<BleDeviceViewModel>>();
            // The command is disabled while IsRefreshing is true, so a refresh cannot start while
            // the previous one is still starting its scan.
            RefreshCommand = new RelayCommand(Refresh, () => !IsRefreshing);
            SelectDeviceCommand = ReactiveCommand.CreateFromTask<BleDeviceViewModel>(SelectOptiStarAsync);

            // Add groups for paired OptiStars
            _pairedDeviceGroups = new Dictionary<RalmeRia.Ble.DeviceGroup, ItemGroup<BleDeviceViewModel>>();
            foreach (RalmeRia.Ble.DeviceGroup deviceGroup in Enum.GetValues(typeof(RalmeRia.Ble.DeviceGroup)).Cast<RalmeRia.Ble.DeviceGroup>())
            {
                var title = string.Format(AppResourceStrings.Setup_Page_Device_Group_Paired, deviceGroup);
                _pairedDeviceGroups.Add(deviceGroup, new ItemGroup<BleDeviceViewModel>(title));
            }
        }

        /// <summary>
        /// Command to reload the view.
        /// </summary>
        public RelayCommand RefreshCommand { get; }

        /// <summary>
        /// Command to select an OptiStar.
        /// Depending on if the OptiStar is already paired, either pairing is started or the bluetooth view is opened.
        /// </summary>
        public System.Windows.Input.ICommand SelectDeviceCommand { get; }

        /// <summary>
        /// Is in the refresh loop.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                if (value == _isRefreshing)
                {
                    return;
                }

                Set(ref _isRefreshing, value);
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Is currently scanning for new OptiStars.
        /// </summary>
        public bool IsScanning
        {
            get => _isScanning;
            private set => Set(ref _isScanning, value);
        }

        /// <summary>
        /// All OptiStars that are currently in reach. The ItemGroup contains data about the connection status.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ItemGroup<BleDeviceViewModel>> OptiStars { get; }

        public override async Task OnAppearingAsync()
        {
            // While PairAsync holds the semaphore, the list is neither cleared nor rescanned,
            // because its finally block puts the paired device back into it.
            if (_pairingSemaphore.CurrentCount == 0)
            {
                return;
            }

            // The old subscription is stopped before clearing, so it cannot add devices from the
            // previous scan into the new list.
            StopScan();
            ClearOptiStarList();
            await StartScanAsync();
        }

        public override Task OnDisappearingAsync()
        {
            if (_pairingSemaphore.CurrentCount == 0)
            {
                return Task.FromResult(true);
            }

            StopScan();
            ClearOptiStarList();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the group for an OptiStar. This means that the OptiStar item will be moved to the tab of the new group.
        /// </summary>
        /// <param name="itemViewModel"></param>
        /// <param name="deviceGroup"></param>
        /// <returns></returns>
        public async Task SetGroupAsync(BleDeviceViewModel itemViewModel, RalmeRia.Ble.DeviceGroup deviceGroup)
        {
            // Removal must come before the group change, because GetItemGroupForOptiStar finds the
            // group from the device's current Group. Removing afterwards would search the new
            // group and leave the item in the old one.
            RemoveOptiStar(itemViewModel);
            await itemViewModel.SetGroupAsync(deviceGroup);
            AddOptiStar(itemViewModel);
        }

        private async void Refresh()
        {
            // IsRefreshing drops back once StartScanAsync returns, which happens when the scan is
            // subscribed, not when the scan ends.
            IsRefreshing = true;
            StopScan();
            ClearOptiStarList();
            await StartScanAsync();
            IsRefreshing = false;
        }

        private async Task StartScanAsync()
        {
            IsScanning = true;
            var ops = await _setupPageService.SearchNearbyOptiStarsAsync();

            // Distinct by DeviceId adds each device once per scan. ObserveOn runs AddOptiStar on
            // the UI thread because it changes bound collections. Finally resets IsScanning on
            // completion, error or disposal, and an error shows its message and navigates back.
            _scan = ops.Distinct(x => x.DeviceId)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Finally(() => IsScanning = false)
                .Subscribe(
                    AddOptiStar,
                    async ex =>
                        {
                            await _norvedexDialogService.AlertAsync(ex.Message);
                            _navigationService.GoBack();
                        },
                    () => IsScanning = false);
        }

        private void StopScan()
        {
            _scan?.Dispose();
        }

        private void AddOptiStar(BleDeviceViewModel optiStar)
        {
            var group = GetItemGroupForOptiStar(optiStar);
            group.InsertSorted(optiStar, (x, y) => x.Name.CompareTo(y.Name));

            // Adds group if it only contains the newly added OptiStar.
            if (group.Count != 1)
            {
                return;
            }

            if (group == _unpairedDevices)
            {
                OptiStars.Insert(0, group);
            }
            else
            {
                OptiStars.InsertSorted(
                    group,
                    (x, y) =>
                        {
                            // The unpaired group has no key in _pairedDeviceGroups, where First
                            // would throw, so it is compared as equal instead of being looked up.
                            if (x == _unpairedDevices)
                            {
                                return 0;
                            }

                            // Paired groups are ordered by their DeviceGroup key, which is found
                            // by searching the dictionary for the group instance.
                            var xKey = _pairedDeviceGroups.First(g => g.Value.Equals(x)).Key;
                            var yKey = _pairedDeviceGroups.First(g => g.Value.Equals(y)).Key;
                            return xKey.CompareTo(yKey);
                        });
            }
        }

        private void RemoveOptiStar(BleDeviceViewModel optiStar)
        {
            var group = GetItemGroupForOptiStar(optiStar);
            group.Remove(optiStar);

            // Remove group when it is empty
            if (group.Count == 0)
            {
                // Taking out an empty group lets AddOptiStar insert it again when its next device
                // arrives, since that method shows a group only when its Count is 1.
                OptiStars.Remove(group);
            }
        }

        private void ClearOptiStarList()
        {
            // Both the visible list and every backing group are emptied, because a group that kept
            // items would never reach Count 1 again and so would not be shown after the next scan.
            OptiStars.Clear();
            _unpairedDevices.Clear();
            foreach (var group in _pairedDeviceGroups.Values)
            {
                group.Clear();
            }
        }

        private ItemGroup<BleDeviceViewModel> GetItemGroupForOptiStar(BleDeviceViewModel deviceViewModel)
        {
            // Devices with local pairing data go to the group for their Group value, and all
            // others go to the unpaired group.
            return deviceViewModel.HasLocalPairingData
                       ? _pairedDeviceGroups[deviceViewModel.Group]
                       : _unpairedDevices;
        }

        private async Task SelectOptiStarAsync(BleDeviceViewModel itemViewModel)
        {
            if (itemViewModel.HasLocalPairingData)
            {
                _navigationService.NavigateTo("SetupOverviewPage", itemViewModel.Device);
            }
            else
            {
                await PairAsync(itemViewModel);
            }
        }

        private async Task PairAsync(BleDeviceViewModel itemViewModel)
        {
            try
            {
                await _pairingSemaphore.WaitAsync();

                // The device leaves the list during pairing and is re-added in finally, which also
                // runs on failure. If pairing stored local data, GetItemGroupForOptiStar then
                // places it in a paired group.
                RemoveOptiStar(itemViewModel);
                await itemViewModel.Pair().ToTask();
            }
            catch (Exception exception)
            {
                await _norvedexDialogService.AlertAsync(exception.Message, AppResourceStrings.Error_Pairing_Failed_Title);
            }
            finally
            {
                AddOptiStar(itemViewModel);
                _pairingSemaphore.Release();
            }
        }
    }
}
