using System;
using System.Threading.Tasks;

namespace RalmeRia.Ble.Interfaces
{
    public interface IBleGattDevice
    {
        //
        // Summary:
        //     Device's unique id
        Guid Id { get; }
        //
        // Summary:
        //     Optistar's device number
        int DeviceNumber { get; }
        //
        // Summary:
        //     Device's name
        string Name { get; }
        //
        // Summary:
        //     Device's group.
        DeviceGroup Group { get; }
        //
        // Summary:
        //     Device's status
        bool IsConnected { get; }
        //
        // Summary:
        //     Returns true if there's a local bonding encryption stored for this device
        bool HasLocalPairingData { get; }

        //
        // Summary:
        //     Pair this devices with the peripheral.
        System.IObservable<IBleGattDevice> Pair();
        /// <summary>
        /// Returns false instead of throwing when the connection fails.
        /// </summary>
        Task<bool> ConnectAsync();
        /// <summary>
        /// Retries with exponential backoff; emits this device once connected, or fails with
        /// ConnectionErrorException or PairingErrorException.
        /// </summary>
        System.IObservable<IBleGattDevice> Connect();
        void Disconnect();
        /// <summary>
        /// Persists the group with the pairing record before the Group property is updated.
        /// </summary>
        Task SetGroupAsync(DeviceGroup deviceGroup);

        //
        // Summary:
        //     Service discovery. This will not return services unless the device has been connected
        Task<IBleGattService> GetServiceAsync(Guid id);
        //
        // Summary:
        //     Service discovery. This will not return services unless the device has been connected
        IObservable<IBleGattService> GetService(Guid id);
    }
}
