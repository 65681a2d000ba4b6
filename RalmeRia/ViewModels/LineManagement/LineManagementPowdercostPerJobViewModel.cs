/*
 * Runs one powder job on a single device and shows its duration, powder and cost beside the
 * device's lifetime totals. OnAppearingAsync loads cost settings, falling back to AppConstants
 * when none are stored. It then connects, reads the lifetime report and derives the per-gram price
 * that stopping a job uses. StartStopCommand alternates between starting a job through the page
 * service and ending it. After a job ends, the first JobList entry supplies the job figures and
 * the totals are reloaded. ExportCommand writes JobList to a CSV file and opens it. It is enabled
 * only while jobs exist and none is running.
 */
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.Properties;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementPowdercostPerJobViewModel : BaseViewModel
    {
        /// <summary>
        /// These are the start and stop button images. The JobIsRunning setter switches between
        /// them.
        /// </summary>
        private const string ImageNamePlay = "play.png";
        private const string ImageNameStop = "stop.png";
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly ILogger _logger;
        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;
        private readonly INativeFileService _nativeFileService;
        private IBleGattDevice _gattDevice;
        private string _imageName;
        private bool _isBusy;
        private string _jobCost;
        private string _jobDuration;
        private bool _jobIsRunning;
        private string _jobPowderAmount;

        private string _totalCost;
        private string _totalCoatingTime;
        private string _totalPowder;
        private string _currency;
        /// <summary>
        /// OnAppearingAsync sets this from the per-kilogram price. It is zero until then.
        /// </summary>
        private decimal _powderCostPerGram;

        public LineManagementPowdercostPerJobViewModel(ILineManagementPageService lineManagementPageService,
            INavigationService navigationService, ILogger logger, IStorageService storageService,
            INativeFileService nativeFileService)
        {
            _lineManagementPageService = lineManagementPageService;
            _navigationService = navigationService;
            _logger = logger;
            _storageService = storageService;
            _nativeFileService = nativeFileService;
            StartStopCommand = new RelayCommand(StartStop);
            // The can-execute reads JobList and JobIsRunning. Export becomes available after a job
            // ends because the JobIsRunning setter raises RaiseCanExecuteChanged.
            ExportCommand = new RelayCommand(Export, () => _lineManagementPageService.JobList.Any() && !JobIsRunning);
            ImageName = ImageNamePlay;
        }

        public RelayCommand StartStopCommand { get; set; }
        public RelayCommand ExportCommand { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public string ImageName
        {
            get => _imageName;
            set => Set(ref _imageName, value);
        }

        public string TotalCoatingTime
        {
            get => _totalCoatingTime;
            set => Set(ref _totalCoatingTime, value);
        }

        public string TotalPowder
        {
            get => _totalPowder;
            set => Set(ref _totalPowder, value);
        }

        public string TotalCost
        {
            get => _totalCost;
            set => Set(ref _totalCost, value);
        }

        public string JobDuration
        {
            get => _jobDuration;
            set => Set(ref _jobDuration, value);
        }

        public string JobPowderAmount
        {
            get => _jobPowderAmount;
            set => Set(ref _jobPowderAmount, value);
        }

        public string JobCost
        {
            get => _jobCost;
            set => Set(ref _jobCost, value);
        }

        public bool JobIsRunning
        {
            get => _jobIsRunning;
            // The field is assigned without Set, so no notification is raised for JobIsRunning
            // itself. Bindings see the change only through ImageName and ExportCommand.
            set
            {
                _jobIsRunning = value;
                ImageName = _jobIsRunning ? ImageNameStop : ImageNamePlay;
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public void Initialize(IBleGattDevice gattDevice)
        {
            // A null device throws here, before StartStop or OnAppearingAsync can use it.
            _gattDevice = gattDevice ?? throw new ArgumentNullException(nameof(gattDevice));

            Title = string.Format(AppResourceStrings.Line_Management_Powdercost_Per_Job_Title, gattDevice.Name);
        }

        /// <summary>
        /// This is async void because RelayCommand takes an Action. Each branch catches its own
        /// exceptions so none escape the handler.
        /// </summary>
        private async void StartStop()
        {
            if (!JobIsRunning)
            {
                try
                {
                    // JobList is emptied before each start. The stop branch reads its first entry.
                    _lineManagementPageService.JobList.Clear();
                    await _lineManagementPageService.StartJob(new[]
                    {
                        _gattDevice
                    });
                    // The job figures reset to dashes only after StartJob succeeds. If it throws,
                    // the previous figures stay visible.
                    ResetJobDisplay();
                    JobIsRunning = !JobIsRunning;
                }
                catch (Exception ex)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _logger.Warn($"Failed to start job.{Environment.NewLine}{ex.Message}");
                        Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to start job.", true));
                        // Setting false on failure puts the button back on play and re-evaluates
                        // ExportCommand.
                        JobIsRunning = false;
                    });
                }
            }
            else
            {
                try
                {
                    await _lineManagementPageService.EndJob(new[]
                    {
                        _gattDevice
                    });
                    // First() throws on an empty JobList. That lands in the catch below and shows
                    // the stop warning.
                    var job = _lineManagementPageService.JobList.First();

                    var jobPowder = job.GetJobPowder();

                    JobDuration = UnitHelper.SecondsToReadableTimeString(job.GetJobTime());
                    JobPowderAmount = $"{UnitHelper.GramToReadableString(jobPowder)}";
                    // Cost is powder grams times the price per gram, rounded to one decimal, so
                    // 250 g at 0.012 per gram gives 3.0.
                    JobCost = string.Format($"{UnitHelper.NumberToReadableCurrencyString(Math.Round(jobPowder * _powderCostPerGram, 1), _currency)}");

                    // This reloads the lifetime totals after the job. OnAppearingAsync catches its
                    // own errors, so a load failure navigates to LineManagementPage and still
                    // reaches the toggle below.
                    await OnAppearingAsync();

                    // The toggle happens after the reload, so ExportCommand stays disabled until
                    // the totals are refreshed.
                    JobIsRunning = !JobIsRunning;
                }
                catch (Exception ex)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _logger.Warn($"Failed to stop job.{Environment.NewLine}{ex.Message}");
                        Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to stop job.", true));
                        JobIsRunning = false;
                    });
                }
            }
        }

        /// <summary>
        /// Dashes mark job figures as not yet known. They are shown again each time a job starts.
        /// </summary>
        public void ResetJobDisplay()
        {
            JobDuration = "-";
            JobPowderAmount = "-";
            JobCost = "-";
        }

        private async void Export()
        {
            try
            {
                // The CSV is built from the device name and the whole JobList. The returned path
                // is handed to OpenFileNative.
                var filePath = await CostPerJobCsvHelper.Instance.CreateCsvFile(_gattDevice.Name,
                    _lineManagementPageService.JobList);

                Messenger.Default.Send(new UserNotifyMessage("Info",
                    "The CSV file was exported to the devices documents folder.", true));

                _nativeFileService.OpenFileNative(filePath);
            }
            catch (Exception ex)
            {
                // Failures are logged as errors but reported to the user as info.
                _logger.Error($"CSV Export failed.{Environment.NewLine}{ex.Message}");
                Messenger.Default.Send(new UserNotifyMessage("Info",
                    "The CSV file could not be exported.", true));
            }
        }

        public override async Task OnAppearingAsync()
        {
            try
            {
                var norvedexSettings =
                    await _storageService.ReadObjectFromFile<NorvedexSettings>(AppConstants.SettingsFolder, AppConstants.SettingsFilename);

                // Without stored settings, the AppConstants price and currency apply. With
                // settings, decimal.Parse of the stored text throws on unparsable input, which
                // leads to the catch below.
                var costPerKilogram = norvedexSettings == null ? AppConstants.PowdercostPerKilogram : decimal.Parse(norvedexSettings.PowderCostPerKilogram);
                _currency = norvedexSettings == null ? AppConstants.Currency : norvedexSettings.Currency;

                await _gattDevice.Connect().ToTask();

                var productivityDataStruct = await _lineManagementPageService.GetProductivityLifetimeReport(_gattDevice);

                var coatingTime          = productivityDataStruct.ActiveTime;
                var powderUsed           = productivityDataStruct.AccPowderAmount;
                // The per-kilogram price is divided by 1000, so 12 per kilogram gives 0.012 per
                // gram.
                _powderCostPerGram       = (costPerKilogram / 1000);
                TotalCoatingTime = UnitHelper.SecondsToReadableTimeString((int)coatingTime);
                TotalPowder = $"{UnitHelper.GramToReadableString((int)powderUsed)}";
                // This uses the same formula as job cost, so 5000 g at 0.012 per gram gives 60.0.
                TotalCost = string.Format($"{UnitHelper.NumberToReadableCurrencyString(Math.Round((decimal)powderUsed * _powderCostPerGram, 1), _currency)}");
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    _logger.Warn($"Failed to initialize view.{Environment.NewLine}{ex.Message}");
                    Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to initialize view.", true));
                    // Here a failure opens LineManagementPage instead of going back.
                    _navigationService.NavigateTo("LineManagementPage");
                });
            }
        }
    }
}
