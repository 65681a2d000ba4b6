/*
 * Shows how much service time is left for four wear parts of one BLE device, and lets the user
 * reset the counter of each part. Initialize stores the device and sets the title. InitializeAsync
 * connects, reads elapsed counters from the device through the page service and the per-part hour
 * limits from the stored settings file, then turns each limit minus elapsed time into a humanized
 * text and a maintenance flag. Each reset handler sends a counter struct to the device, shows a
 * success or failure notice and reloads through InitializeAsync. IsBusy is shared by every step
 * and gates all five commands.
 */
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Properties;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Humanizer;
using Humanizer.Localisation;
using CSharpFunctionalExtensions;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementMaintenanceCounterViewModel : BaseViewModel
    {
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly ILogger _logger;
        private readonly IStorageService _storageService;
        private string _gunElectrodeHolderValue;
        private string _gunNozzleValue;
        private string _injectorInsertSleeveValue;
        private bool _isBusy;
        private string _powderHoseValue;
        /// <summary>
        /// Set only by Initialize and used by InitializeAsync and ResetTimer, so Initialize must
        /// run before either of them.
        /// </summary>
        private RalmeRia.Ble.Interfaces.IBleGattDevice _gattDevice;
        /// <summary>
        /// Each of these four flags is true when the part's remaining seconds are zero or below.
        /// </summary>
        private bool _gunNozzleNeedsMaintenance;
        private bool _powderHoseNeedsMaintenance;
        private bool _gunElectrodeHolderNeedsMaintenance;
        private bool _injectorInsertSleeveNeedsMaintenance;

        public LineManagementMaintenanceCounterViewModel(ILineManagementPageService lineManagementPageService, ILogger logger, IStorageService storageService)
        {
            _lineManagementPageService = lineManagementPageService;
            _logger = logger;
            _storageService = storageService;

            // All commands are disabled while busy; IsBusy re-queries each of them when it flips.
            RefreshCommand = new RelayCommand(OnRefreshCommand, () => !IsBusy);
            ResetInjectorInsertSleeveCommand = new RelayCommand(OnResetInjectorInsertSleeve, () => !IsBusy);
            ResetGunElectrodeHolderCommand = new RelayCommand(OnResetGunElectrodeHolder, () => !IsBusy);
            ResetGunNozzleCommand = new RelayCommand(OnResetGunNozzle, () => !IsBusy);
            ResetPowderHoseCommand = new RelayCommand(OnResetPowderHose, () => !IsBusy);
        }

        public RelayCommand RefreshCommand { get; }
        public RelayCommand ResetInjectorInsertSleeveCommand { get; }
        public RelayCommand ResetGunElectrodeHolderCommand { get; }
        public RelayCommand ResetGunNozzleCommand { get; }
        public RelayCommand ResetPowderHoseCommand { get; }

        public void Initialize(RalmeRia.Ble.Interfaces.IBleGattDevice gattDevice)
        {
            // A null device throws here, before the title is built from the device's Name.
            _gattDevice = gattDevice ?? throw new ArgumentNullException(nameof(gattDevice));
            Title = string.Format(AppResourceStrings.Line_Management_Maintenance_Counter_Title, gattDevice.Name);
        }

        /// <summary>
        /// Holds the humanized remaining time; it is "-" while a load runs or after a load fails.
        /// </summary>
        public string InjectorInsertSleeveValue
        {
            get => _injectorInsertSleeveValue;
            set => Set(ref _injectorInsertSleeveValue, value);
        }

        public string GunElectrodeHolderValue
        {
            get => _gunElectrodeHolderValue;
            set => Set(ref _gunElectrodeHolderValue, value);
        }

        public string GunNozzleValue
        {
            get => _gunNozzleValue;
            set => Set(ref _gunNozzleValue, value);
        }

        public string PowderHoseValue
        {
            get => _powderHoseValue;
            set => Set(ref _powderHoseValue, value);
        }

        public bool InjectorInsertSleeveNeedsMaintenance
        {
            get => _injectorInsertSleeveNeedsMaintenance;
            set => Set(ref _injectorInsertSleeveNeedsMaintenance, value);
        }

        public bool GunElectrodeHolderNeedsMaintenance
        {
            get => _gunElectrodeHolderNeedsMaintenance;
            set => Set(ref _gunElectrodeHolderNeedsMaintenance, value);
        }

        public bool GunNozzleNeedsMaintenance
        {
            get => _gunNozzleNeedsMaintenance;
            set => Set(ref _gunNozzleNeedsMaintenance, value);
        }

        public bool PowderHoseNeedsMaintenance
        {
            get => _powderHoseNeedsMaintenance;
            set => Set(ref _powderHoseNeedsMaintenance, value);
        }

        /// <summary>
        /// The setter ignores the result of Set, so the five commands are re-queried on every
        /// assignment, even when the value does not change.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                Set(ref _isBusy, value);
                RefreshCommand.RaiseCanExecuteChanged();
                ResetInjectorInsertSleeveCommand.RaiseCanExecuteChanged();
                ResetGunElectrodeHolderCommand.RaiseCanExecuteChanged();
                ResetGunNozzleCommand.RaiseCanExecuteChanged();
                ResetPowderHoseCommand.RaiseCanExecuteChanged();
            }
        }

        private async void OnResetInjectorInsertSleeve()
        {
            var part = "injector insert sleeve";
            // Only the injector insert sleeve field is 0 here and the other three are 1; each
            // reset handler uses the same pattern with its own part set to 0.
            var mcs = new MaintenanceCountersStruct
            {
                InjectorInsertSleeveElapsedTime = 0,
                GunNozzleElapsedTime = 1,
                GunElectrodeHolderElapsedTime = 1,
                PowderHoseElapsedTime = 1
            };
            await ResetTimer(mcs, part);
        }

        private async void OnResetGunElectrodeHolder()
        {
            var part = "gun electrode holder";
            var mcs = new MaintenanceCountersStruct
            {
                InjectorInsertSleeveElapsedTime = 1,
                GunNozzleElapsedTime = 1,
                GunElectrodeHolderElapsedTime = 0,
                PowderHoseElapsedTime = 1
            };
            await ResetTimer(mcs, part);
        }

        private async void OnResetGunNozzle()
        {
            var part = "gun nozzle";
            var mcs = new MaintenanceCountersStruct
            {
                InjectorInsertSleeveElapsedTime = 1,
                GunNozzleElapsedTime = 0,
                GunElectrodeHolderElapsedTime = 1,
                PowderHoseElapsedTime = 1
            };
            await ResetTimer(mcs, part);
        }

        private async void OnResetPowderHose()
        {
            var part = "powder hose";
            var mcs = new MaintenanceCountersStruct
            {
                InjectorInsertSleeveElapsedTime = 1,
                GunNozzleElapsedTime = 1,
                GunElectrodeHolderElapsedTime = 1,
                PowderHoseElapsedTime = 0
            };
            await ResetTimer(mcs, part);
        }

        private async void OnRefreshCommand()
        {
            // Refresh reruns the whole load, including the connect and the settings read.
            await InitializeAsync();
        }

        public override async Task InitializeAsync()
        {
            try
            {
                IsBusy = true;
                // The old values are cleared first, so a load that fails partway leaves "-"
                // instead of stale times.
                InjectorInsertSleeveValue = GunElectrodeHolderValue = PowderHoseValue = GunNozzleValue = "-";

                // The connection is opened before the counters are read from the device.
                await _gattDevice.Connect();

                var maintenanceCounters = await _lineManagementPageService.GetMaintenanceCounters(_gattDevice);
                // If no settings object is returned, every limit stays 0, so each part shows as
                // overdue by its full elapsed time.
                var norvedexSettings = await _storageService.ReadObjectFromFile<NorvedexSettings>(AppConstants.SettingsFolder, AppConstants.SettingsFilename);

                var injectorInsertSleeve = 0;
                var gunElectrodeHolder = 0;
                var powderHose = 0;
                var gunNozzle = 0;

                if (norvedexSettings != null)
                {
                    // int.Parse throws on text that is null or not numeric; the catch below then
                    // logs and notifies, and the values stay "-".
                    injectorInsertSleeve = int.Parse(norvedexSettings.InjectorInsertSleeve);
                    gunElectrodeHolder = int.Parse(norvedexSettings.GunElectrodeHolder);
                    powderHose = int.Parse(norvedexSettings.PowderHose);
                    gunNozzle = int.Parse(norvedexSettings.GunNozzle);
                }

                // The limit is in hours and the counter is in seconds. Example: a 100 h limit is
                // 360000 s; minus 350000 s elapsed leaves 10000 s, which is not due and is shown
                // in up to three units (2 hours, 46 minutes, 40 seconds).
                var injectorInsertSleeveValueSeconds = FromHoursToSeconds(injectorInsertSleeve) - maintenanceCounters.InjectorInsertSleeveElapsedTime;
                InjectorInsertSleeveNeedsMaintenance = injectorInsertSleeveValueSeconds <= 0;
                var injectorInsertSleeveValue = TimeSpan.FromSeconds(injectorInsertSleeveValueSeconds).Humanize(3);
                // Exactly zero seconds counts as due. The "- " prefix marks an overdue part, where
                // the remaining time is negative.
                InjectorInsertSleeveValue = InjectorInsertSleeveNeedsMaintenance ? injectorInsertSleeveValue.Insert(0, "- ") : injectorInsertSleeveValue;

                var gunElectrodeHolderValueSeconds = FromHoursToSeconds(gunElectrodeHolder) - maintenanceCounters.GunElectrodeHolderElapsedTime;
                GunElectrodeHolderNeedsMaintenance = gunElectrodeHolderValueSeconds <= 0;
                var gunElectrodeHolderValue = TimeSpan.FromSeconds(gunElectrodeHolderValueSeconds).Humanize(3);
                GunElectrodeHolderValue = GunElectrodeHolderNeedsMaintenance ? gunElectrodeHolderValue.Insert(0, "- ") : gunElectrodeHolderValue;


                var powderHoseValueSeconds = FromHoursToSeconds(powderHose) - maintenanceCounters.PowderHoseElapsedTime;
                PowderHoseNeedsMaintenance = powderHoseValueSeconds <= 0;
                var powderHoseValue = TimeSpan.FromSeconds(powderHoseValueSeconds).Humanize(3);
                PowderHoseValue = PowderHoseNeedsMaintenance ? powderHoseValue.Insert(0, "- ") : powderHoseValue;

                var gunNozzleValueSeconds = FromHoursToSeconds(gunNozzle) - maintenanceCounters.GunNozzleElapsedTime;
                GunNozzleNeedsMaintenance = gunNozzleValueSeconds <= 0;
                var gunNozzleValue = TimeSpan.FromSeconds(gunNozzleValueSeconds).Humanize(3);
                GunNozzleValue = GunNozzleNeedsMaintenance ? gunNozzleValue.Insert(0, "- ") : gunNozzleValue;
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the user only sees a short notice.
                _logger.Warn($"Failed to load maintenance timers.{Environment.NewLine}{ex}");
                Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to load maintenance timers", true));
            }
            finally
            {
                // The finally block re-enables the commands after both success and failure.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Example: 100 hours gives 360000 seconds. Any value above 596523 hours goes past the int
        /// range of the result.
        /// </summary>
        private int FromHoursToSeconds(int hours)
        {
            return hours * 60 * 60;
        }

        /// <summary>
        /// IsBusy is set here, but it is cleared by the finally block of InitializeAsync, which
        /// also reconnects and reloads the values after the notice.
        /// </summary>
        private async Task ResetTimer(MaintenanceCountersStruct mcs, string part)
        {
            IsBusy = true;

            var result = await _lineManagementPageService.ResetMaintenanceCounters(_gattDevice, mcs);

            if (result)
            {
                ShowResetSuccessMessage(part);
            }
            else
            {
                ShowResetFailMessage(part);
            }

            await InitializeAsync();
        }

        private void ShowResetFailMessage(string part)
        {
            // The part name from the handler goes into the notice text.
            Messenger.Default.Send(new UserNotifyMessage("Failed", $"Failed to reset timer of {part}.", true));
        }

        private void ShowResetSuccessMessage(string part)
        {
            Messenger.Default.Send(new UserNotifyMessage("Success", $"Timer of {part} was reset.", true));
        }
    }
}
