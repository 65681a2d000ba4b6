/*
 * Finds Bluetooth LE devices whose advertised name contains a fixed marker and wraps each one as a
 * BleGattDevice, tagged with the group saved for it on disk. Discovery merges devices the adapter
 * already reports as connected with live scan results. Before that it checks permissions and
 * adapter power, and if either check fails the caller gets back an observable that errors rather
 * than a thrown exception. Saved entries come from the paired-devices folder; where the platform
 * can list bonded devices, they are trimmed to those still bonded. A separate call cancels every
 * current connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Ble.WrapperClasses;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Services.Interfaces;
using Plugin.BluetoothLE;

namespace RalmeRia.Ble
{
    public class BleService : IBleService
    {
        /// <summary>
        /// Matched with Contains, so any name that includes this text, such as "Norvedex 2", counts
        /// as a device.
        /// </summary>
        private const string OptiStarDeviceName = "Norvedex";

        private readonly ILogger _logger;
        private readonly IStorageService _storageService;
        private readonly INorvedexDialogService _dialogService;
        private readonly IPermissionService _permissionService;


        public BleService(ILogger logger, IStorageService storageService, INorvedexDialogService dialogService, IPermissionService permissionService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _storageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _permissionService = permissionService ?? throw new ArgumentNullException(nameof(permissionService));
        }

        /// <summary>
        /// The connected-device and scan sources are merged and then made distinct by Id, so a
        /// device that is both already connected and seen in the scan is emitted only once, from
        /// whichever source reports it first.
        /// </summary>
        public async Task<IObservable<IBleGattDevice>> SearchNearbyOptiStarsAsync()
        {
            if (!await _permissionService.EnsureHasBluetoothPermissions(
                Properties.ResourceStrings.Permission_Justification_Ble, Properties.ResourceStrings.Permission_Justification_Ble_title))
            {
                // Observable.Throw hands the failure to subscribers; the awaiting caller still
                // receives an observable rather than an exception.
                return Observable.Throw<BleGattDevice>(new InvalidOperationException(Properties.ResourceStrings.Error_Permission_Missing));
            }

            if (!EnsureAdapterIsOn())
            {
                // The current adapter status is formatted into the message so the reason for
                // refusing is visible.
                return Observable.Throw<BleGattDevice>(new InvalidOperationException(string.Format(Properties.ResourceStrings.Error_Adapter_State_Invalid, CrossBleAdapter.Current.Status)));
            }

            // Saved entries must have distinct Ids, because ToDictionary throws on a duplicate
            // key.
            var storedPairedDevices = await GetStoredPairedDevices();
            var storedPairedDevicesById = storedPairedDevices.ToDictionary(x => x.Id);

            // Distinct by Uuid on the scan drops repeated advertisements from the same device, so
            // each one is logged and wrapped once.
            return Observable
                .Merge(
                    await GetConnectedDevicesAsync(),
                    CrossBleAdapter
                        .Current
                        .Scan()
                        .Where(x => !string.IsNullOrEmpty(x.Device.Name))
                        .Where(x => x.Device.Name.Contains(OptiStarDeviceName))
                        .Distinct(x => x.Device.Uuid)
                        .Do(x =>
                        {
                            _logger.Info($"### OptiStar [{x.Device.Name}] discovered ###");
                        })
                        .Select(scanResult =>
                        {
                            // A device with no saved entry gets DeviceGroup.None and is flagged as
                            // not found; a Uuid that matches a saved entry takes that entry's
                            // Group and is flagged as found.
                            var deviceFound = storedPairedDevicesById.ContainsKey(scanResult.Device.Uuid);
                            var deviceGroup = deviceFound ? storedPairedDevicesById[scanResult.Device.Uuid].Group : DeviceGroup.None;
                            return new BleGattDevice(scanResult.Device, _storageService, _logger, deviceGroup, deviceFound);
                        }))
                .Distinct(x => x.Id);
        }

        /// <summary>
        /// Reads saved entries on its own, so calling it from SearchNearbyOptiStarsAsync reads
        /// storage a second time. Unlike the search, it runs no permission or adapter check.
        /// </summary>
        public async Task<IObservable<IBleGattDevice>> GetConnectedDevicesAsync()
        {
            var storedPairedDevices = await GetStoredPairedDevices();

            var storedPairedDevicesById = storedPairedDevices.ToDictionary(x => x.Id);

            return CrossBleAdapter
                .Current
                .GetConnectedDevices()
                .SelectMany(x => x) // IEnumerable<IDevice> --> Observable<IDevice> (each)
                .Where(x => !string.IsNullOrEmpty(x.Name))
                .Where(x => x.Name.Contains(OptiStarDeviceName))
                .Select(device =>
                {
                    var deviceFound = storedPairedDevicesById.ContainsKey(device.Uuid);
                    var deviceGroup = deviceFound ? storedPairedDevicesById[device.Uuid].Group : DeviceGroup.None;
                    return new BleGattDevice(device, _storageService, _logger, deviceGroup, deviceFound);
                });
        }

        /// <summary>
        /// Without permission this returns quietly and does nothing. Any exception while listing or
        /// cancelling is logged and swallowed, so callers can't tell whether every connection was
        /// closed.
        /// </summary>
        public async Task DisconnectFromAllDevicesAsync()
        {
            if (await _permissionService.EnsureHasBluetoothPermissions(
                Properties.ResourceStrings.Permission_Justification_Ble, Properties.ResourceStrings.Permission_Justification_Ble_title))
            {
                try
                {
                    var connectedDevices = await CrossBleAdapter.Current.GetConnectedDevices();
                    foreach (var connectedDevice in connectedDevices)
                    {
                        connectedDevice.CancelConnection();
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Failed to retrieve connected devices: {e.Message}");
                }
            }
        }

        private bool EnsureAdapterIsOn()
        {
            try
            {
                // Already powered on is the only case that needs no action.
                if (CrossBleAdapter.Current.Status == AdapterStatus.PoweredOn)
                {
                    return true;
                }

                // Returns true as soon as it asks the adapter to power on, without waiting for
                // Status to become PoweredOn. Platforms that can't control the adapter state get
                // false.
                if (CrossBleAdapter.Current.Features.HasFlag(AdapterFeatures.ControlAdapterState))
                {
                    CrossBleAdapter.Current.SetAdapterState(true);
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                _logger.Warn($"Failed to retrieve adapter status: {e.Message}");
                return false;
            }
        }

        private async Task<List<OptistarDevice>> GetStoredPairedDevices()
        {
            // ConfigureAwait(false) means the rest of this method may continue off the caller's
            // context.
            var folderResults = await _storageService.ReadAllObjectsFromFolder<OptistarDevice>(AppConstants.PairedDevicesFolder)
                .ConfigureAwait(false);

            var storedPairedDevices = folderResults.ToList();

            // When bonded devices can be listed, a saved entry is kept only if its Id matches the
            // Uuid of a bonded device whose name contains the marker; for example, a saved device
            // that is no longer bonded is dropped. Without that feature every saved entry is
            // returned unfiltered.
            if (CrossBleAdapter.Current.Features.HasFlag(AdapterFeatures.ViewPairedDevices))
            {
                var libraryPairedDevices = await CrossBleAdapter
                    .Current
                    .GetPairedDevices();

                var filteredLibraryPairedDevices = libraryPairedDevices.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.Contains(OptiStarDeviceName)).ToList();

                return storedPairedDevices.Where(x => filteredLibraryPairedDevices.Any(y => y.Uuid == x.Id)).ToList();
            }

            return storedPairedDevices;
        }
    }

    /// <summary>
    /// Record kept per paired device in the paired-devices folder, keyed by Id and holding its
    /// group.
    /// </summary>
    class OptistarDevice
    {
        public OptistarDevice()
        {
        }

        public OptistarDevice(Guid id, string name, DeviceGroup @group)
        {
            Id = id;
            Name = name;
            Group = group;
        }

        public string Name { get; set; }
        public Guid Id { get; set; }
        public DeviceGroup Group { get; set; }
    }
}
