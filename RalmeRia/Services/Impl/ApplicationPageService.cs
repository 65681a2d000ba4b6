/*
 * Loads the stored settings and creates six rows for one device group: voltage, current, powder
 * amount and three air values. All six share the dialog service, the settings and the group.
 * Voltage and current use their own row subclasses, and the other four use the base
 * CommandValueListItem. The rows are initialized in turn, then filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.Services.Interfaces;
using RalmeRia.ViewModels.Application;
using RalmeRia.ViewModels.DeviceList;

namespace RalmeRia.Services.Impl
{
    /// <summary>
    /// Builds the command-value rows (service 0200) of the application detail page, air values in
    /// the unit chosen in the settings; values the unit marks as not settable are left out.
    /// </summary>
    public class ApplicationPageService : IApplicationPageService
    {
        private readonly INorvedexDialogService _dialogService;
        private readonly IStorageService _storageService;

        public ApplicationPageService(INorvedexDialogService dialogService, IStorageService storageService)
        {
            // The container supplies both services. A null one fails here at construction instead
            // of at first use.
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _storageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
        }

        public async Task<IEnumerable<ApplicationDetailListItemViewModel>> GetListViewItems(DeviceListItemGroup listItemGroup)
        {
            // A null result gets a fresh settings object, and RestoreDefaults then fills in its
            // values.
            var settings = await _storageService.ReadObjectFromFile<NorvedexSettings>(AppConstants.SettingsFolder, AppConstants.SettingsFilename);
            if (settings == null)
            {
                settings = new NorvedexSettings();
                settings.RestoreDefaults();
            }

            // The air unit is read once and passed to all three air rows, which also share the
            // format string "0.0".
            var air = settings.SelectedItemAir;
            var items = new List<CommandValueListItem>
            {
                new VoltageListItemViewModel(_dialogService, settings, listItemGroup, AppConstants.CommandValueKvId, "kv.png", "Voltage", "kV"),
                new ApplicationDetailElectricCurrentItemViewModel(_dialogService, settings, listItemGroup, AppConstants.CommandValueUaId, "ua.png", "Current", "µA"),
                new CommandValueListItem(_dialogService, settings, listItemGroup, AppConstants.CommandValuePowderAmountId, "powder_amount.png", "Powder amount", "%"),
                new CommandValueListItem(_dialogService, settings, listItemGroup, AppConstants.CommandValueTotalAirId, "total_air.png", "Total air", air, "0.0"),
                new CommandValueListItem(_dialogService, settings, listItemGroup, AppConstants.CommandValueElectrodeRinsingId, "electrode_rinsing.png", "Electrode rinsing", air, "0.0"),
                new CommandValueListItem(_dialogService, settings, listItemGroup, AppConstants.CommandValueFluidizingAirId, "fluidizing_air.png", "Fluidizing air", air, "0.0"),
            };

            // One after another: the rows read through the same device.
            foreach (var item in items)
                await item.InitAsync();

            // Filtering runs only after every InitAsync has finished. ToList makes the result a
            // fixed list, so the filter is not rerun on each enumeration.
            return items.Where(x => x.CommandValue.IsSettable).ToList();
        }
    }
}
