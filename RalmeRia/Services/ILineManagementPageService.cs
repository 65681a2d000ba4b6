/*
 * Contract for line management work on BLE GATT devices: reading productivity and maintenance data
 * per device, starting or ending a job across several devices, and disconnecting from all.
 */
using RalmeRia.ViewModels.DeviceList;
using RalmeRia.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;

namespace RalmeRia.Services
{
    public interface ILineManagementPageService
    {
        Task<LifetimeProductivityDataStruct> GetProductivityLifetimeReport(IBleGattDevice gattDevice);
        Task StartJob(IEnumerable<IBleGattDevice> gattDevices);
        Task EndJob(IEnumerable<IBleGattDevice> gattDevices);
        Task DisconnectFromAllDevicesAsync();
        Task<MaintenanceCountersStruct> GetMaintenanceCounters(IBleGattDevice gattDevice);
        Task<bool> ResetMaintenanceCounters(IBleGattDevice gattDevice, MaintenanceCountersStruct mcs);
        Task<List<ProductivityDataStruct>> GetProductivityReport(IBleGattDevice device, string characteristicId);
        /// <summary>
        /// Get-only here, so callers cannot assign a new list, though the List itself can still be
        /// changed.
        /// </summary>
        List<Job> JobList { get; }
    }
}
