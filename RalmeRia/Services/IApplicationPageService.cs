/*
 * Contract that asynchronously produces the application detail list items for one device list item
 * group.
 */
using RalmeRia.ViewModels.Application;
using RalmeRia.ViewModels.DeviceList;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalmeRia.Services
{
    public interface IApplicationPageService
    {
        Task<IEnumerable<ApplicationDetailListItemViewModel>> GetListViewItems(DeviceListItemGroup listItemGroup);
    }
}
