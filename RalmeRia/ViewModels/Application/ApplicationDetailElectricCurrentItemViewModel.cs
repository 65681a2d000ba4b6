using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.ViewModels.DeviceList;

namespace RalmeRia.ViewModels.Application
{
    /// <summary>
    /// The µA row; its type selects the template whose Save hides while power boost is shown.
    /// </summary>
    public class ApplicationDetailElectricCurrentItemViewModel : CommandValueListItem
    {
        public ApplicationDetailElectricCurrentItemViewModel(INorvedexDialogService dialogService, NorvedexSettings settings,
            DeviceListItemGroup deviceListItemGroup, string characteristicId, string iconName, string labelText, string unitString)
            : base(dialogService, settings, deviceListItemGroup, characteristicId, iconName, labelText, unitString)
        {
        }
    }
}
