/*
 * Entry point for scanning for nearby devices, listing connected devices and disconnecting from
 * all of them.
 */
using System.Threading.Tasks;

namespace RalmeRia.Ble.Interfaces
{
    public interface IBleService
    {
        Task<System.IObservable<IBleGattDevice>> SearchNearbyOptiStarsAsync();
        Task<System.IObservable<IBleGattDevice>> GetConnectedDevicesAsync();
        Task DisconnectFromAllDevicesAsync();
    }
}
