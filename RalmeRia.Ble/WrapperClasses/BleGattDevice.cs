/*
 * Wraps a BLE peripheral and exposes connection and pairing as observables that yield this
 * wrapper. Where the platform cannot pair, pairing falls back to a connection. Both the pairing
 * path and the connection path end in HandlePairingResultAsync, which writes or deletes a record
 * named after the device id in the paired-devices folder. SetGroupAsync writes the same record, so
 * Group and HasLocalPairingData follow storage. Service lookups only return results after Connect
 * has succeeded.
 */
using RalmeRia.Ble.Exceptions;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Extensions;
using RalmeRia.Services.Interfaces;
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace RalmeRia.Ble.WrapperClasses
{
    internal class BleGattDevice : IBleGattDevice
    {
        private readonly IStorageService _storageService;
        private readonly IDevice _device;
        private readonly ILogger _logger;

        public BleGattDevice(IDevice device, IStorageService storageService, ILogger logger, DeviceGroup group, bool hasLocalPairingData)
        {
            _storageService = storageService;
            _logger = logger;
            _device = device;
            // The last three characters of the peripheral name must be digits. A name ending in
            // "042" gives DeviceNumber 42 and a Name ending in 42. A shorter name makes Substring
            // throw, and non-digits make int.Parse throw.
            DeviceNumber = int.Parse(device.Name.Substring(device.Name.Length - 3, 3));
            Name = $"OptiStar {DeviceNumber}";

            Group = group;
            HasLocalPairingData = hasLocalPairingData;
        }

        public DeviceGroup Group { get; private set; }
        public int DeviceNumber { get; }
        public Guid Id => _device.Uuid;
        public string Name { get; }
        public bool IsConnected => _device.IsConnected();
        public bool HasLocalPairingData { get; private set; }

        public async Task SetGroupAsync(DeviceGroup deviceGroup)
        {
            // The record is written before Group changes, so a failed write leaves the in-memory
            // group unchanged.
            var optistarDevice = new OptistarDevice(Id, Name, deviceGroup);
            await _storageService.WriteObjectToFile(optistarDevice, AppConstants.PairedDevicesFolder, Id.ToString());
            Group = deviceGroup;
        }

        /// <summary>
        /// Pair this devices with the peripheral.
        /// Where pairing is not available, a connection is made to force bonding.
        /// </summary>
        public IObservable<IBleGattDevice> Pair()
        {
            // When the platform cannot pair, a successful connection counts as bonding, and Concat
            // awaits the persistence task for each connection result.
            if (!_device.IsPairingAvailable())
            {
                _logger.Info("### Pairing is not supported on this platform. Trying to connecto to force bonding ###");
                return Connect()
                    .Select(_ => HandlePairingResultAsync(true))
                    .Concat();
            }

            if (_device.PairingStatus == PairingStatus.Paired)
            {
                _logger.Info("### Device is already paired ###");
                return Observable.FromAsync(() => HandlePairingResultAsync(true));
            }

            // Each pairing answer starts a persistence task, and Switch drops an unfinished task
            // when a newer answer arrives. Take(1) ends the sequence after the first finished
            // result. A false answer deletes the stored record and errors with
            // PairingErrorException.
            return _device
                .PairingRequest()
                .Do(pairingSucceeded => _logger.Info($"### Pairing Succeeded = [{pairingSucceeded}] ###"))
                .Select(pairingSucceeded => Observable.FromAsync(() => HandlePairingResultAsync(pairingSucceeded)))
                .Switch()
                .Take(1);
        }

        /// <summary>
        /// Connect to this peripheral.
        /// </summary>
        public IObservable<IBleGattDevice> Connect()
        {
            // Defer makes every subscription, including each retry, issue a fresh connect. The
            // statuses that follow Connecting are grouped into windows of at most two items or one
            // second, leading empty windows are skipped, and the first remaining window decides
            // the result. For example, [Connected, Disconnected] raises PairingErrorException,
            // [Connected] returns this, and [Disconnected] raises ConnectionErrorException. Each
            // attempt must finish within five seconds.
            if (!_device.IsConnected())
                return
                    Observable.Defer(() => Observable.Start(() => _device.Connect(new ConnectionConfig { AutoConnect = false })))
                              .Select(_ => _device.WhenStatusChanged())
                              .Switch()
                              .SkipWhile(x => x == ConnectionStatus.Connecting)
                              .Buffer(TimeSpan.FromSeconds(1), 2)
                              .SkipWhile(x => x.Count == 0)
                              .Select(result => Observable.FromAsync(() => HandleConnectionResult(result)))
                              .Switch()
                              .Take(1)
                              .Timeout(TimeSpan.FromSeconds(5))
                              .RetryWithBackoffStrategy(2, IObservableExtensions.ExponentialBackoff);
            return Observable.Return(this);
        }

        public async Task<bool> ConnectAsync()
        {
            // Any failure from Connect, including timeouts and pairing errors, becomes false, and
            // the exception itself is discarded.
            try
            {
                await Connect().ToTask();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disconnect from this peripheral
        /// </summary>
        public void Disconnect() => _device.CancelConnection();

        public Task<IBleGattService> GetServiceAsync(Guid id) =>
            GetService(id).ToTask();

        /// <summary>
        /// The timeout restarts with each discovered service, so it limits the wait between
        /// services. GetServiceAsync resolves with the last matching wrapper once discovery
        /// completes and faults if nothing matched.
        /// </summary>
        public IObservable<IBleGattService> GetService(Guid id) =>
            _device
                .DiscoverServices()
                .Timeout(TimeSpan.FromSeconds(10))
                .Where(x => x.Uuid == id)
                .Select(x => new BleGattService(x));

        private async Task<IBleGattDevice> HandleConnectionResult(IList<ConnectionStatus> result)
        {
            // Connected followed by Disconnected within one window counts as a rejected bond. Any
            // other window whose last status is not Connected is a plain connection failure.
            if (result.Count == 2 && result[0] == ConnectionStatus.Connected && result[1] == ConnectionStatus.Disconnected)
                return await HandlePairingResultAsync(false);
            else if (!result.Any() || result.Last() != ConnectionStatus.Connected)
                throw new ConnectionErrorException();
            else
                return this;
        }

        /// <summary>
        /// Storage is updated before the flag, so the flag changes only after the write or delete
        /// succeeds. The failure path always ends in an exception.
        /// </summary>
        private async Task<IBleGattDevice> HandlePairingResultAsync(bool pairingSucceeded)
        {
            if (pairingSucceeded)
            {
                var optistarDevice = new OptistarDevice(Id, Name, Group);
                await _storageService.WriteObjectToFile(optistarDevice, AppConstants.PairedDevicesFolder, Id.ToString());
                HasLocalPairingData = true;
                return this;
            }
            await _storageService.RemoveSingleFileInFolder(AppConstants.PairedDevicesFolder, Id.ToString());
            HasLocalPairingData = false;
            throw new PairingErrorException();
        }
    }
}
