/*
 * Backs the settings page. Every bound property reads and writes straight through to the Settings
 * object, and Save persists that object as a whole to the settings file. InitializeAsync replaces
 * Settings with the stored copy, or with fresh defaults, and announces a change to every property.
 * Cancel copies the edited fields back from OldSettings. Both saving and deleting pairing data
 * report success through a UserNotifyMessage on the default messenger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Services.Interfaces;

namespace RalmeRia.ViewModels
{
    /// <summary>
    /// Edits the stored settings that cost per job, maintenance counters and the air rows read.
    /// The page fills OldSettings on appearing, so Cancel can put those values back.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private readonly IStorageService _storageService;

        public SettingsViewModel(IStorageService storageService)
        {
            _storageService = storageService;
            // Defaults give the pickers values and lists before InitializeAsync loads the stored
            // file.
            Settings = new NorvedexSettings();
            Settings.RestoreDefaults();
            // Created once and never replaced, so the page can copy values into this same
            // instance.
            OldSettings = new NorvedexSettings();
            // The pickers keep these lists: a new list would clear their selection.
            WeightUnits = Settings.WeightUnits;
            // Both lists are taken once from the default Settings, and swapping Settings in
            // InitializeAsync does not change them.
            AirUnits = Settings.AirUnits;

            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
            DeletePairingDataCommand = new RelayCommand(DeletePairingData);
        }

        public NorvedexSettings Settings { get; private set; }

        public NorvedexSettings OldSettings { get; }

        public RelayCommand SaveCommand { get; }

        public RelayCommand CancelCommand { get; }

        public RelayCommand DeletePairingDataCommand { get; }

        public List<string> WeightUnits { get; }

        public List<string> AirUnits { get; }

        /// <summary>
        /// With SelectedItemWeight "kg" and Currency "EUR" this reads "Price per kg [EUR]"; both of
        /// those setters raise its change.
        /// </summary>
        public string PricePerWeightUnit => $"Price per {SelectedItemWeight} [{Currency}]";

        public string Currency
        {
            get => Settings.Currency;
            set
            {
                Settings.Currency = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PricePerWeightUnit));
            }
        }

        public string SelectedItemWeight
        {
            get => Settings.SelectedItemWeight;
            set
            {
                Settings.SelectedItemWeight = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PricePerWeightUnit));
            }
        }

        public string SelectedItemAir
        {
            get => Settings.SelectedItemAir;
            set
            {
                Settings.SelectedItemAir = value;
                RaisePropertyChanged();
            }
        }

        public string PowderPrice
        {
            // Stored under PowderCostPerKilogram whatever weight unit is selected.
            get => Settings.PowderCostPerKilogram;
            set
            {
                Settings.PowderCostPerKilogram = value;
                RaisePropertyChanged();
            }
        }

        public string InjectorInsertSleeve
        {
            get => Settings.InjectorInsertSleeve;
            set
            {
                Settings.InjectorInsertSleeve = value;
                RaisePropertyChanged();
            }
        }

        public string GunNozzle
        {
            get => Settings.GunNozzle;
            set
            {
                Settings.GunNozzle = value;
                RaisePropertyChanged();
            }
        }

        public string GunElectrodeHolder
        {
            get => Settings.GunElectrodeHolder;
            set
            {
                Settings.GunElectrodeHolder = value;
                RaisePropertyChanged();
            }
        }

        public string PowderHose
        {
            get => Settings.PowderHose;
            set
            {
                Settings.PowderHose = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads the stored settings, or the defaults when none are stored.
        /// </summary>
        public async Task InitializeAsync()
        {
            var settings = await _storageService.ReadObjectFromFile<NorvedexSettings>(AppConstants.SettingsFolder, AppConstants.SettingsFilename);
            if (settings == null)
            {
                settings = new NorvedexSettings();
                settings.RestoreDefaults();
            }

            Settings = settings;
            // An empty property name tells bindings that every property changed, which is needed
            // because the whole Settings object was replaced.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// async void so that it fits RelayCommand's Action; the message is sent only after the
        /// write completes.
        /// </summary>
        private async void Save()
        {
            await _storageService.WriteObjectToFile(Settings, AppConstants.SettingsFolder, AppConstants.SettingsFilename);
            Messenger.Default.Send(new UserNotifyMessage("Info", "Settings were saved."));
        }

        private void Cancel()
        {
            // Exactly the eight fields that this view model exposes are restored.
            Settings.Currency = OldSettings.Currency;
            Settings.PowderCostPerKilogram = OldSettings.PowderCostPerKilogram;
            Settings.SelectedItemAir = OldSettings.SelectedItemAir;
            Settings.SelectedItemWeight = OldSettings.SelectedItemWeight;
            Settings.GunElectrodeHolder = OldSettings.GunElectrodeHolder;
            Settings.GunNozzle = OldSettings.GunNozzle;
            Settings.PowderHose = OldSettings.PowderHose;
            Settings.InjectorInsertSleeve = OldSettings.InjectorInsertSleeve;
            // Cancel changes only the in-memory Settings, and the file keeps whatever Save last
            // wrote.
            RaisePropertyChanged(string.Empty);
        }

        private async void DeletePairingData()
        {
            // Removes every file in the paired-devices folder, then shows the notice.
            await _storageService.RemoveAllFilesInFolder(AppConstants.PairedDevicesFolder);
            Messenger.Default.Send(new UserNotifyMessage("Info", "Local pairing data was deleted."));
        }
    }
}
