/*
 * Gives the setup screens scanning, firmware update and device reads on top of the BLE service.
 * Scanning wraps each discovered device in a BleDeviceViewModel, and firmware updates are handed
 * to a FirmwareUpdateHelper that reports progress through an observable. Every read builds a
 * CharacteristicHelper bound to one GATT service of the given device and asks it for one record or
 * value. Revision and serial strings have trailing NUL characters removed, and operating and
 * trigger times both come from the lifetime productivity record. Setup and configuration
 * parameters are read one after another and returned as lists in fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.ViewModels.Ble;
using Xamarin.Forms;
using static RalmeRia.Helpers.FirmwareUpdateHelper;

namespace RalmeRia.Services.Impl
{
	public class SetupPageService : ISetupPageService
    {

        private readonly IBleService _bleService;
        private readonly ILogger _logger;
        private readonly SemaphoreSlim _semaphoreSlim;

        public SetupPageService(IBleService bleService, ILogger logger)
        {
            _bleService = bleService;
            _logger = logger;
            _semaphoreSlim = new SemaphoreSlim(1, 1);
        }

        public async Task<IObservable<BleDeviceViewModel>> SearchNearbyOptiStarsAsync()
        {
            var observeResult = await _bleService.SearchNearbyOptiStarsAsync();
            // Select runs the projection for each device notification delivered to each
            // subscriber, so two subscribers receive separate BleDeviceViewModel instances for the
            // same device.
            return observeResult.Select(x => new BleDeviceViewModel(x));
        }

        public IObservable<Progress> UpdateFirmware(IBleGattDevice device, StmFile firmwareFile)
        {
            // Each call creates its own helper instance. The returned observable carries the
            // update's progress, and the work depends on how the helper's observable handles
            // subscription.
            var service = new FirmwareUpdateHelper();
            return service.Update(device, firmwareFile);
        }


        public async Task<string> GetSoftwareRevision(IBleGattDevice device)
        {
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.DeviceInformationServiceId));
            string revision = await characteristicHelper.GetSoftwareRevision();
            // TrimEnd removes only trailing '\0' characters, so "1.2\0\0" becomes "1.2", while
            // leading or embedded NULs stay. A null result from the helper would throw here.
            return revision.TrimEnd('\0');
        }

        public async Task<string> GetHardwareRevision(IBleGattDevice device)
        {
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.DeviceInformationServiceId));
            // Same read and trimming as GetSoftwareRevision, against the device information
            // service.
            var revision = await characteristicHelper.GetHardwareRevision();
            return revision.TrimEnd('\0');
        }

        public async Task<string> GetSerialNumber(IBleGattDevice device)
        {
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.DeviceInformationServiceId));
            // The serial number is trimmed of trailing NULs like the revision strings.
            var serialNumber = await characteristicHelper.GetSerialNumber();
            return serialNumber.TrimEnd('\0');
        }

		public async Task<uint> GetOperatingTime(IBleGattDevice device)
        {
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.ProductivityDataServiceId));
			// The whole lifetime record is read and only PowerOnTime is kept. GetTriggerTime reads
			// the same record again for ActiveTime, so fetching both values costs two reads.
			var result = await characteristicHelper.GetLifetimeProductivityData(AppConstants.ProductivityDataDeviceLifetime);
            return result.PowerOnTime;
        }

        public async Task<uint> GetTriggerTime(IBleGattDevice device)
        {
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.ProductivityDataServiceId));
			var result = await characteristicHelper.GetLifetimeProductivityData(AppConstants.ProductivityDataDeviceLifetime);
			// ActiveTime is returned unconverted, with no unit applied here.
			return result.ActiveTime;
        }

		public async Task<AlarmReportStruct> GetAlarmReport(IBleGattDevice device)
		{
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.AlarmReportingServiceId));
            // The alarm reporting struct is returned exactly as the helper reads it.
            return await characteristicHelper.GetAlarmReportingData();
		}

		public async Task<List<SetupParameterStruct>> GetSetupParameter(IBleGattDevice device)
		{
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.SetupParameterServiceId));
			// Each read is awaited before the next one starts, all on one helper. An exception
			// from any parameter propagates and discards the values already read.
			var currentLimitHardware = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP0);
			var currentLimitSoftware = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP1);
			var voltageLowerLimitSoftware = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP2);
			var voltageUpperLimitSoftware = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP3);
			var cutOffCurrent = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP4);
			var controllerState = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP5);
			var wakeupRadioSource = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP6);
			var beaconInterval = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP7);
			var accelerationToleranceHardware = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP8);
			var timeoutAdvertising = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP9);
			var timeoutConnection = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP10);
			var bleTxPower = await characteristicHelper.GetSetupParameter(AppConstants.SetupParameterP11);

			// List index n holds the result for SetupParameterPn; for example, index 7 is the
			// beacon interval read with P7, and the list always has twelve entries.
			return new List<SetupParameterStruct>()
			{
				currentLimitHardware,
				currentLimitSoftware,
				voltageLowerLimitSoftware,
				voltageUpperLimitSoftware,
				cutOffCurrent,
				controllerState,
				wakeupRadioSource,
				beaconInterval,
				accelerationToleranceHardware,
				timeoutAdvertising,
				timeoutConnection,
				bleTxPower
			};
		}

		public async Task<List<CommandValueStruct>> GetConfigurationParameter(IBleGattDevice device)
		{
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.ConfigurationParameterServiceId));
			// The ten reads run in sequence from C0 to C9, with the same failure behaviour as
			// GetSetupParameter.
			var currentLimitHardware = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC0);
			var currentLimitSoftware = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC1);
			var currentMeasurementTimeout = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC2);
			var currentMeasurementThreshold = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC3);
			var voltageControllerTimeout = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC4);
			var voltageControllerThresholdLow = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC5);
			var voltageControllerThresholdHigh = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC6);
			var measurementState = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC7);
			var accelerationToleranceHardware = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC8);
			var accelerationToleranceSoftware = await characteristicHelper.GetConfigParameter(AppConstants.ConfigurationParameterC9);

			// Index n holds ConfigurationParameterCn; for example, index 9 is the software
			// acceleration tolerance from C9.
			return new List<CommandValueStruct>()
			{
				currentLimitHardware,
				currentLimitSoftware,
				currentMeasurementTimeout,
				currentMeasurementThreshold,
				voltageControllerTimeout,
				voltageControllerThresholdLow,
				voltageControllerThresholdHigh,
				measurementState,
				accelerationToleranceHardware,
				accelerationToleranceSoftware,
			};
		}
    }
}
