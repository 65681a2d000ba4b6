/*
 * Reads and writes GATT characteristics within one service of one device, and turns the raw bytes
 * into DTO structs or UTF-8 strings. Every access looks the characteristic up again through
 * GetService and GetCharacteristic. Each lookup passes through RetryWithBackoffStrategy and a
 * 10-second Timeout before the first result is taken. Writes report any failure as false. Reads
 * return an empty array only on TimeoutException, so the typed getters then build their struct or
 * string from zero bytes. Other read errors reach the caller, as does a FormatException from
 * Guid.Parse on a malformed id string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Dtos;
using static System.Environment;
using RalmeRia.Common.Extensions;
using GalaSoft.MvvmLight.Ioc;

namespace RalmeRia.Helpers
{
    public class CharacteristicHelper
    {
        /// <summary>
        /// Passed to RetryWithBackoffStrategy together with
        /// IObservableExtensions.ExponentialBackoff for every characteristic lookup.
        /// </summary>
        private const int RetryCount = 2;
        /// <summary>
        /// Timeout is applied after the retry operator, so these 10 seconds bound the whole lookup
        /// including all retries.
        /// </summary>
        private const int DefaultTimeoutInSeconds = 10;

        private readonly IBleGattDevice _gattDevice;
        private readonly Guid _serviceId;
        private readonly ILogger _logger;

        public CharacteristicHelper(IBleGattDevice gattDevice, Guid serviceId)
        {
            _gattDevice = gattDevice;
            _serviceId = serviceId;
            // The logger is resolved once here, so ILogger has to be registered in SimpleIoc
            // before a helper is constructed.
            _logger = SimpleIoc.Default.GetInstance<ILogger>();
        }

        /// <summary>
        /// Any exception, whether from the lookup, the timeout or WriteAsync itself, is logged as a
        /// warning and becomes false. Otherwise the result of WriteAsync is returned unchanged.
        /// </summary>
        public async Task<bool> WriteCharacteristicAsync(Guid characteristicId, byte[] value)
        {
            try
            {
                var characteristic = await _gattDevice.GetService(_serviceId)
                                                      .SelectMany(s => s.GetCharacteristic(characteristicId))
                                                      .RetryWithBackoffStrategy(RetryCount, IObservableExtensions.ExponentialBackoff)
                                                      .Timeout(TimeSpan.FromSeconds(DefaultTimeoutInSeconds))
                                                      .FirstAsync();

                return await characteristic.WriteAsync(value);
            }
            catch (Exception e)
            {
                SimpleIoc.Default.GetInstance<ILogger>().Warn($"Writing of characteristic [{characteristicId}] failed.{NewLine}{e}");
                return false;
            }
        }

        public async Task<CommandValueStruct> GetCommandValue(string characteristicId)
        {
            var value = await ReadCharacteristicValueAsync(Guid.Parse(characteristicId));
            return new CommandValueStruct(value);
        }

        public async Task<List<ProductivityDataStruct>> GetProductivityDataCollection(string characteristicId)
        {

            var resultList = new List<ProductivityDataStruct>();
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(characteristicId));
            var byteArray = new byte[5];

            // Splits the value into 5-byte records: 10 bytes give two entries, built from offsets
            // 0 and 5. An empty value, such as after a read timeout, gives an empty list.
            for (var i = 0; i < bytes.Length;)
            {
                var copyByteCount = Math.Min(byteArray.Length, bytes.Length - i);
                Buffer.BlockCopy(bytes, i, byteArray, 0, copyByteCount);
                i += copyByteCount;
                resultList.Add(new ProductivityDataStruct(byteArray));
            }

            return resultList;
        }

        public async Task<LifetimeProductivityDataStruct> GetLifetimeProductivityData(string characteristicId)
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(characteristicId));
            return new LifetimeProductivityDataStruct(bytes);
        }

        public async Task<ProgramNumberStruct> GetProgramNumber(string characteristicId)
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(characteristicId));
            return new ProgramNumberStruct(bytes);
        }

        public async Task<AlarmReportStruct> GetAlarmReportingData()
        {
            // Uses a fixed characteristic id from AppConstants instead of one supplied by the
            // caller, still within the helper's service.
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(AppConstants.AlarmReportingPendingNextUnconfirmedAlarm));
            return new AlarmReportStruct(bytes);
        }

        public async Task<string> GetSoftwareRevision()
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(AppConstants.DeviceInformationSoftwareRevision));
            // An empty array from a timed-out read decodes to an empty string.
            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public async Task<string> GetHardwareRevision()
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(AppConstants.DeviceInformationHardwareRevision));
            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public async Task<string> GetSerialNumber()
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(AppConstants.DeviceInformationSerialNumber));
            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public async Task<MaintenanceCountersStruct> GetMaintenanceCounters()
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(AppConstants.WearPartMaintenanceCounters));
            return new MaintenanceCountersStruct(bytes);
        }

        public async Task<CommandValueStruct> GetConfigParameter(string configurationParameterId)
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(configurationParameterId));
            return new CommandValueStruct(bytes);
        }

        public async Task<SetupParameterStruct> GetSetupParameter(string setupParameterId)
        {
            var bytes = await ReadCharacteristicValueAsync(Guid.Parse(setupParameterId));
            return new SetupParameterStruct(bytes);
        }

        /// <summary>
        /// Only TimeoutException is caught, and callers then receive the initial empty array. Any
        /// other exception propagates, for example FirstAsync on a sequence that completes without
        /// a characteristic.
        /// </summary>
        private async Task<byte[]> ReadCharacteristicValueAsync(Guid characteristicId)
        {
            var bytes = new byte[] { };
            try
            {
                var characteristic = await _gattDevice.GetService(_serviceId)
                                                      .SelectMany(s => s.GetCharacteristic(characteristicId))
                                                      .RetryWithBackoffStrategy(RetryCount, IObservableExtensions.ExponentialBackoff)
                                                      .Timeout(TimeSpan.FromSeconds(DefaultTimeoutInSeconds))
                                                      .FirstAsync();
                bytes = await characteristic.ReadAsync();
            }
            catch (TimeoutException e)
            {
                _logger.Error(e.Message);     
            }
            
            return bytes;
        }
    }
}
