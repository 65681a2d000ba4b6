/*
 * Wraps one BLE device for list display and group assignment, passing pairing and group calls
 * through to it.
 */
using System;
using System.Threading.Tasks;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.Ble
{
    public class BleDeviceViewModel : ViewModelBase
    {
        public BleDeviceViewModel(IBleGattDevice gattDevice)
        {
            Device = gattDevice ?? throw new ArgumentNullException(nameof(gattDevice));
            // The Id is captured once as text when the object is constructed.
            Id = gattDevice.Id.ToString();
        }

        public IBleGattDevice Device { get; }

        public int DeviceId => Device.DeviceNumber;

        public DeviceGroup Group => Device.Group;

        public string Name => !string.IsNullOrEmpty(Device.Name) ? Device.Name : "[Missing]";

        public bool HasLocalPairingData => Device.HasLocalPairingData;

        public string Id { get; }

        /// <summary>
        /// With no group, the hint depends on the platform: swipe on iOS, long press elsewhere.
        /// </summary>
        public string Description => Group != DeviceGroup.None ?
             $"Group {Group}" :
             (Xamarin.Forms.Device.RuntimePlatform == "iOS") ? "Swipe - Group" : "Long press - Group";

        /// <summary>
        /// Unlike SetGroupAsync, this also raises a change for Description so the bound group text
        /// refreshes.
        /// </summary>
        public async Task UpdateStoredDevice(DeviceGroup group)
        {
            await Device.SetGroupAsync(group);
            RaisePropertyChanged(nameof(Description));
        }

        public IObservable<IBleGattDevice> Pair()
        {
            return Device.Pair();
        }

        public Task SetGroupAsync(DeviceGroup deviceGroup)
        {
            return Device.SetGroupAsync(deviceGroup);
        }
    }
}
