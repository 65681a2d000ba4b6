/*
 * Wraps one BLE GATT device as a list entry. Its name is the entry text. When the device has a
 * group, the group fills the detail line.
 */
using System;
using System.Collections.Generic;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Properties;
using GalaSoft.MvvmLight;

namespace RalmeRia.ViewModels.DeviceList
{
	public class DeviceListItem : ObservableObject, IDeviceListItem
	{
		private readonly IBleGattDevice _device;
		private string _detailText;

		public DeviceListItem(IBleGattDevice bleGattDevice)
		{
			_device = bleGattDevice ?? throw new ArgumentNullException(nameof(bleGattDevice));
		}

		public string ImageSource => "optistar_outline_round.png";

		public string Text => _device.Name;

		public string DetailText
		{
			// Devices in DeviceGroup.None get an empty detail line. Any other group is formatted
			// into the shared resource string.
			get => _device.Group != DeviceGroup.None ? string.Format(AppResourceStrings.Device_List_Item_Description, _device.Group) : string.Empty;
		}

		/// <summary>
		/// This one-element array lets callers read single items and groups through the same
		/// Devices sequence.
		/// </summary>
		public IEnumerable<IBleGattDevice> Devices => new[] { _device };
    }
}
