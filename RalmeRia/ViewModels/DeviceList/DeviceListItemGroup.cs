/*
 * Represents one DeviceGroup as a list entry that is also a mutable collection of its devices. The
 * constructor fixes the text, image name and group. Add places each new device by a DeviceNumber
 * comparison. Every Add, Remove or Clear rebuilds DetailText through Set, which raises a change
 * notification for bound views.
 */
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Extensions;
using RalmeRia.Properties;
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalmeRia.ViewModels.DeviceList
{
    public class DeviceListItemGroup : ObservableObject, ICollection<IBleGattDevice>, IDeviceListItem
    {
        private readonly IList<IBleGattDevice> _devices = new List<IBleGattDevice>();
        private string _detailText;

        public DeviceListItemGroup(DeviceGroup group) : this(group, new IBleGattDevice[0])
        {
        }

        public DeviceListItemGroup(DeviceGroup group, IEnumerable<IBleGattDevice> devices)
        {
            // DetailText stays unset until the first Add, Remove or Clear, because the constructor
            // does not call UpdateDetailText.
            _devices.AddRange(devices);

            Text = string.Format(AppResourceStrings.Device_List_Item_Description, group);
            // The whole file name is lower-cased, so the group's text appears in lower case
            // between the prefix and the extension.
            ImageSource = $"device_group_{group}.png".ToLower();
            Group = group;
        }

        public string ImageSource { get; }
        public DeviceGroup Group { get; }
        public string Text { get; }

        public string DetailText
        {
            get => _detailText;
            private set => Set(ref _detailText, value);
        }

        public int Count => _devices.Count;
        public bool IsReadOnly => false;
        /// <summary>
        /// ToArray hands out a copy, so callers enumerating it are not disturbed by later Add or
        /// Remove calls.
        /// </summary>
        public IEnumerable<IBleGattDevice> Devices => _devices.ToArray();

        public void Add(IBleGattDevice item)
        {
            // The comparer orders devices by DeviceNumber, which decides where the new device
            // goes.
            _devices.InsertSorted(item, (item1, item2) => item1.DeviceNumber.CompareTo(item2.DeviceNumber));
            UpdateDetailText();
        }

        public void Clear()
        {
            _devices.Clear();
            UpdateDetailText();
        }

        public bool Contains(IBleGattDevice item)
        {
            return _devices.Contains(item);
        }

        public void CopyTo(IBleGattDevice[] array, int arrayIndex)
        {
            _devices.CopyTo(array, arrayIndex);
        }

        public IEnumerator<IBleGattDevice> GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        public bool Remove(IBleGattDevice item)
        {
            // DetailText is rebuilt even when the item was not present and nothing was removed.
            var result = _devices.Remove(item);
            UpdateDetailText();
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        private void UpdateDetailText()
        {
            // Device numbers 3 and 7 give "3, 7". An empty group gives an empty string.
            DetailText = string.Join(", ", _devices.Select(x => x.DeviceNumber));
        }
    }
}
