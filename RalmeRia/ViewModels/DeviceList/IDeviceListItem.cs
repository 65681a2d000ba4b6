/*
 * Display data for one device list entry: image source, text, detail text and its BLE devices.
 */
using System.Collections.Generic;
using RalmeRia.Ble.Interfaces;

namespace RalmeRia.ViewModels.DeviceList
{
    public interface IDeviceListItem
    {
        string ImageSource { get; }
        string Text { get; }
        string DetailText { get; }
        IEnumerable<IBleGattDevice> Devices { get; }
    }
}
