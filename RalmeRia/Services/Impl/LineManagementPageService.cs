using CSharpFunctionalExtensions;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace RalmeRia.Services.Impl
{
    public class LineManagementPageService : ILineManagementPageService
    {
        private readonly IBleService _bleService;
        private readonly ILogger _logger;
        private readonly INavigationService _navigationService;
        public List<Job> JobList { get; set; }

        public LineManagementPageService(IBleService bleService, INavigationService navigationService, ILogger logger)
        {
            _bleService = bleService;
            _navigationService = navigationService;
            _logger = logger;
            JobList = new List<Job>();
        }

        public async Task DisconnectFromAllDevicesAsync()
        {
            await _bleService.DisconnectFromAllDevicesAsync();
        }

        /// <summary>
        /// Gets productivity report for given characteristic
        /// </summary>
        /// <param name="device"></param>
        /// <param name="characteristicId"></param>
        /// <returns></returns>
        public async Task<List<ProductivityDataStruct>> GetProductivityReport(IBleGattDevice device, string characteristicId)
        {
            await device.Connect().ToTask();

            // Productivity and lifetime reads use one service GUID; maintenance reads and resets
            // use another.
            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.ProductivityDataServiceId));
            return await characteristicHelper.GetProductivityDataCollection(characteristicId);
        }

        public async Task<LifetimeProductivityDataStruct> GetProductivityLifetimeReport(IBleGattDevice gattDevice)
        {
            await gattDevice.Connect().ToTask();
            var characteristicHelper = new CharacteristicHelper(gattDevice, Guid.Parse(AppConstants.ProductivityDataServiceId));

            // Lifetime data comes from a fixed characteristic under the productivity service,
            // unlike GetProductivityReport which takes the characteristic from the caller.
            return await characteristicHelper.GetLifetimeProductivityData(AppConstants.ProductivityDataDeviceLifetime);
        }

        public async Task<MaintenanceCountersStruct> GetMaintenanceCounters(IBleGattDevice gattDevice)
        {
            await gattDevice.Connect().ToTask();
            var characteristicHelper = new CharacteristicHelper(gattDevice, Guid.Parse(AppConstants.DiagnosticsDataServiceId));

            return await characteristicHelper.GetMaintenanceCounters();
        }

        public async Task<bool> ResetMaintenanceCounters(IBleGattDevice gattDevice, MaintenanceCountersStruct mcs)
        {
            // Unlike the read methods, this uses the boolean connect result and returns false
            // instead of writing when the connection fails.
            var isConnected = await gattDevice.ConnectAsync();

            if (isConnected == false)
            {
                return false;
            }

            var characteristicHelper = new CharacteristicHelper(gattDevice, Guid.Parse(AppConstants.DiagnosticsDataServiceId));

            // The whole counter struct is serialized and written, so the values in mcs become the
            // device's counters.
            return await characteristicHelper.WriteCharacteristicAsync(Guid.Parse(AppConstants.WearPartMaintenanceCounters), mcs.ToByteArray());
        }

        public async Task StartJob(IEnumerable<IBleGattDevice> gattDevices)
        {
            foreach (var gattDevice in gattDevices)
            {
                try
                {
                    // Readings are taken one device at a time; if any read throws, later devices
                    // get no job.
                    var productivityLifetimeReport = await GetProductivityLifetimeReport(gattDevice);
                    // Each call appends, so starting the same device twice leaves two jobs and
                    // EndJob ends the newest.
                    JobList.Add(new Job(gattDevice, productivityLifetimeReport.ActiveTime, productivityLifetimeReport.AccPowderAmount));
                }
                finally
                {
                    // The device is disconnected after each reading, also a failed one, so
                    // connections do not accumulate across the loop.
                    gattDevice.Disconnect();
                }
            }
        }

        public async Task EndJob(IEnumerable<IBleGattDevice> gattDevices)
        {
            foreach (var gattDevice in gattDevices)
            {
                try
                {
                    var productivityLifetimeReport = await GetProductivityLifetimeReport(gattDevice);
                    // Jobs are matched by device reference equality, so EndJob only finds a job when
                    // given the same device instances passed to StartJob; devices with no recorded
                    // job are read but not ended. The newest job of the device is the running one.
                    var job = JobList.LastOrDefault(x => x.GattDevice == gattDevice);
                    if (job != null)
                    {
                        job.EndJob(productivityLifetimeReport.ActiveTime, productivityLifetimeReport.AccPowderAmount);
                    }
                }
                finally
                {
                    gattDevice.Disconnect();
                }
            }
        }
    }
}
