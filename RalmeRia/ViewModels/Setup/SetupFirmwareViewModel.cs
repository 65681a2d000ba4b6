/*
 * Drives the firmware page for one device, which Initialize must set before an update starts. Each
 * time the page appears it reloads the stored firmware files. Choosing a file reads it from
 * storage again, keeps the app active and subscribes to the setup service's update observable,
 * showing its progress on the main thread. Error, completion and Cancel all end in EndUpdate,
 * which disposes the subscription, restores the default activity behaviour and hides the progress
 * view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using ReactiveUI;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;

namespace RalmeRia.ViewModels.Setup
{
    /// <summary>
    /// Lists the imported firmware files and installs the chosen one on the unit, keeping the
    /// screen on while the update runs.
    /// </summary>
    public class SetupFirmwareViewModel : BaseViewModel
    {
        private readonly ISetupPageService _setupPageService;
        private readonly IStorageService _storageService;
        private readonly IStayActiveService _stayActiveService;
        private readonly INorvedexDialogService _dialogService;
        /// <summary>
        /// Set by Initialize and passed to the setup service by UpdateFirmware.
        /// </summary>
        private IBleGattDevice _device;
        /// <summary>
        /// Subscription to the running update; it stays null until the first update starts.
        /// </summary>
        private IDisposable _update;
        private bool _isBusy;
        private bool _isUpdating;
        private double _progress;
        private string _progressText;

        public SetupFirmwareViewModel(ISetupPageService setupPageService,
            IStorageService storageService,
            IStayActiveService stayActiveService,
            INorvedexDialogService dialogService)
        {
            _setupPageService = setupPageService ?? throw new ArgumentNullException(nameof(setupPageService));
            _storageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
            _stayActiveService = stayActiveService ?? throw new ArgumentNullException(nameof(stayActiveService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            FirmwareFiles = new ObservableCollection<StmFileViewModel>();
            // The async lambda lets RelayCommand's Action start the load without returning its
            // task.
            RefreshCommand = new RelayCommand(async () => await LoadFirmwareFilesAsync());
            FirmwareSelectedCommand = new RelayCommand<StmFileViewModel>(UpdateFirmware);
            DeleteFirmwareCommand = new RelayCommand<StmFileViewModel>(DeleteFirmware);
            // Cancel does not check whether an update runs; EndUpdate copes with a null
            // subscription.
            CancelCommand = new RelayCommand(() =>
            {
                EndUpdate();
                _dialogService.ShowToast("Firmware update cancelled");
            });
        }

        public ObservableCollection<StmFileViewModel> FirmwareFiles { get; }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand<StmFileViewModel> FirmwareSelectedCommand { get; }

        public RelayCommand<StmFileViewModel> DeleteFirmwareCommand { get; }

        public RelayCommand CancelCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set => Set(ref _isUpdating, value);
        }

        public double Progress
        {
            get => _progress;
            set => Set(ref _progress, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => Set(ref _progressText, value);
        }

        public void Initialize(IBleGattDevice device)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            Title = "Firmware update";
        }

        public override Task OnAppearingAsync()
        {
            return LoadFirmwareFilesAsync();
        }

        private async Task LoadFirmwareFilesAsync()
        {
            IsBusy = true;
            // Clearing happens before the storage read, so the list is empty while IsBusy shows
            // the busy state.
            FirmwareFiles.Clear();
            var files = await _storageService.ReadAllObjectsFromFolder<StmFile>(AppConstants.FirmwareFolder);
            // Newest first by DateAdded.
            foreach (var file in files.OrderByDescending(f => f.DateAdded))
            {
                FirmwareFiles.Add(new StmFileViewModel(file));
            }

            IsBusy = false;
        }

        private async void DeleteFirmware(StmFileViewModel item)
        {
            // The file is removed from storage before its row, so the row stays if the removal
            // throws.
            await _storageService.RemoveSingleFileInFolder(AppConstants.FirmwareFolder, item.FileName);
            FirmwareFiles.Remove(item);
        }

        private async void UpdateFirmware(StmFileViewModel item)
        {
            // The file is read again by its name, so the update receives the stored copy rather
            // than the row.
            var file = await _storageService.ReadObjectFromFile<StmFile>(AppConstants.FirmwareFolder, item.FileName);
            Progress = 0;
            ProgressText = item.DisplayName;
            IsUpdating = true;
            // Paired with RestoreDefaults in EndUpdate, which runs on error, completion or Cancel.
            _stayActiveService.KeepAppActive();

            // ObserveOn moves the callbacks to the main thread, because they set bound properties
            // and show dialogs.
            _update = _setupPageService.UpdateFirmware(_device, file)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    progress =>
                    {
                        Progress = progress.Value;
                        ProgressText = progress.Text;
                    },
                    async ex =>
                    {
                        // EndUpdate runs before the alert is awaited, so the progress view is gone
                        // while the message shows.
                        EndUpdate();
                        await _dialogService.AlertAsync(ex.Message, "Firmware update failed");
                    },
                    () =>
                    {
                        EndUpdate();
                        _dialogService.ShowToast("Firmware update finished");
                    });
        }

        /// <summary>
        /// Disposing the subscription stops a running update.
        /// </summary>
        private void EndUpdate()
        {
            // The field keeps the disposed subscription afterwards; a later Cancel disposes it
            // again.
            _update?.Dispose();
            _stayActiveService.RestoreDefaults();
            IsUpdating = false;
        }
    }
}
