using System.Collections.ObjectModel;
using System.Linq;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;

namespace RalmeRia.ViewModels.DeviceList
{
    /// <summary>
    /// List rows: one per device, and above them one group row per device group other than None.
    /// </summary>
    public class ObservableDeviceAndGroupCollection : ObservableCollection<IDeviceListItem>
    {
        public void Add(IBleGattDevice device)
        {
            base.Add(new DeviceListItem(device));
            if (device.Group == DeviceGroup.None)
                return;

            var group = this.OfType<DeviceListItemGroup>().FirstOrDefault(x => x.Group == device.Group);
            if (group == null)
            {
                group = new DeviceListItemGroup(device.Group);
                Insert(this.OfType<DeviceListItemGroup>().Count(), group);
            }
            group.Add(device);
        }
    }
}
