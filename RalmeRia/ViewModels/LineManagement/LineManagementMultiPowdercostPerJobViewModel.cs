/*
 * Runs a coating job across a group of controllers and prices its powder use. Initialize stores
 * the devices and sets the title, and must run before the other methods because they all enumerate
 * the stored devices. OnAppearingAsync reads the settings file, connects to each device in turn to
 * add up lifetime active time and powder, and sets the per-gram price and the lifetime totals.
 * StartStop alternates between starting a job on all devices and ending it, then sums the page
 * service's JobList into the job's duration, powder and cost. Export writes that same JobList to a
 * CSV file and opens it.
 */
using RalmeRia.Helpers;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Properties;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.LineManagement
{
    /// <summary>
    /// Starts and stops a coating job across all controllers in a group, shows the job's powder use
    /// and cost, and exports the job list as CSV.
    /// </summary>
    public class LineManagementMultiPowdercostPerJobViewModel : BaseViewModel
    {
        /// <summary>
        /// ImageName switches between these two names so the start/stop button shows play while
        /// idle and stop while a job runs.
        /// </summary>
        private const string ImageNamePlay = "play.png";
        private const string ImageNameStop = "stop.png";
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly ILogger _logger;
        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;
        private readonly INativeFileService _nativeFileService;
        /// <summary>
        /// Set by Initialize and kept as given, not copied, so it is enumerated again on every
        /// load, start, stop and export.
        /// </summary>
        private IEnumerable<IBleGattDevice> _gattDevices;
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
        /// Stays 0 until OnAppearingAsync first succeeds, so a job ended before any load is priced
        /// at 0.
        /// </summary>
        private decimal _powderCostPerGram;
        /// <summary>
        /// Set to true when an export begins; nothing in this class sets it back to false.
        /// </summary>
        private bool _externalEmailAppOpened;

        public LineManagementMultiPowdercostPerJobViewModel(ILineManagementPageService lineManagementPageService, INavigationService navigationService, ILogger logger,IStorageService storageService, INativeFileService nativeFileService)
        {
            _lineManagementPageService = lineManagementPageService;
            _navigationService = navigationService;
            _logger = logger;
            _storageService = storageService;
            _nativeFileService = nativeFileService;

            ImageName = ImageNamePlay;
            // Has no can-execute predicate, so the button can be pressed again while a start, stop
            // or reload is still awaiting.
            StartStopCommand = new RelayCommand(StartStop);
            // Export is allowed only when jobs exist and no job is running; JobIsRunning
            // re-evaluates this.
            ExportCommand = new RelayCommand(Export, () => _lineManagementPageService.JobList.Any() && JobIsRunning == false);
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

        public string TotalCoatingTime { get { return _totalCoatingTime; } set => Set(ref _totalCoatingTime, value); }

        public string TotalPowder { get { return _totalPowder; } set => Set(ref _totalPowder, value); }

        public string TotalCost { get { return _totalCost; } set => Set(ref _totalCost, value); }

        public string JobDuration { get { return _jobDuration; } set => Set(ref _jobDuration, value); }

        public string JobPowderAmount { get { return _jobPowderAmount; } set => Set(ref _jobPowderAmount, value); }

        public string JobCost { get { return _jobCost; } set => Set(ref _jobCost, value); }

        public bool JobIsRunning
        {
            get => _jobIsRunning;
            // Setting this does not raise property-changed for JobIsRunning itself; ImageName
            // notifies the view and Export's state is re-queried.
            set
            {
                _jobIsRunning = value;
                ImageName = _jobIsRunning ? ImageNameStop : ImageNamePlay;
                ExportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ExternalEmailAppOpened
        {
            get => _externalEmailAppOpened;
            set => Set(ref _externalEmailAppOpened, value);
        }

        /// <summary>
        /// Branches on the current flag, and both branches catch every exception, so nothing
        /// escapes this async void handler.
        /// </summary>
        private async void StartStop()
        {
            if (!JobIsRunning)
            {
                try
                {
                    // The previous job list is cleared before starting, so an export always covers
                    // only the last job.
                    _lineManagementPageService.JobList.Clear();
                    await _lineManagementPageService.StartJob(_gattDevices);
                    ResetJobDisplay();
                    // The flag flips only after StartJob succeeds; if it fails, the catch forces
                    // it to false.
                    JobIsRunning = !JobIsRunning;
                }
                catch (Exception ex)
                {
                    // The failure handling is posted through Device.BeginInvokeOnMainThread, so
                    // the log, the notice and the flag reset run on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _logger.Warn($"Failed to start job.{Environment.NewLine}{ex.Message}");
                        Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to start job.", true));
                        // Forcing false keeps the button on play, so the next press tries to start
                        // again.
                        JobIsRunning = false;
                    });
                }
            }
            else
            {
                try
                {
                    // If EndJob throws, the sums below are skipped and the job fields keep the "-"
                    // that ResetJobDisplay set at start.
                    await _lineManagementPageService.EndJob(_gattDevices);
                    // Sums are int, so totals near 2.1 billion grams or seconds overflow.
                    var powderSum = 0;
                    var secondsSum = 0;

                    // Each entry in the service's JobList adds its powder in grams and its time in
                    // seconds.
                    foreach (Job job in _lineManagementPageService.JobList)
                    {
                        powderSum += job.GetJobPowder();
                        secondsSum += job.GetJobTime();
                    }

                    JobDuration = UnitHelper.SecondsToReadableTimeString(secondsSum);
                    JobPowderAmount = $"{UnitHelper.GramToReadableString(powderSum)}";
                    // Example: 2,500 g at 0.01 per gram gives 25.0.
                    JobCost = $"{UnitHelper.NumberToReadableCurrencyString(Math.Round(powderSum * _powderCostPerGram, 1), _currency)}";

                    // Reloads the lifetime totals and the per-gram price; this job's cost was
                    // already computed with the price from the previous load.
                    await OnAppearingAsync();
                    // Flips from running to stopped only after the reload. OnAppearingAsync
                    // catches its own failures, so this line is still reached when the reload
                    // fails and navigates back.
                    JobIsRunning = !JobIsRunning;
                    ExportCommand.RaiseCanExecuteChanged();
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
        /// Puts "-" in all three job fields; StartStop fills them again when the job is stopped.
        /// </summary>
        public void ResetJobDisplay()
        {
            JobDuration = "-";
            JobPowderAmount = "-";
            JobCost = "-";
        }

        /// <summary>
        /// First() throws on an empty sequence, so a group must hold at least one device.
        /// </summary>
        public void Initialize(IEnumerable<IBleGattDevice> gattDevices)
        {
            _gattDevices = gattDevices ?? throw new ArgumentNullException(nameof(gattDevices));
            // The group description is built first and then placed inside the per-job title
            // format.
            var groupStr = string.Format(AppResourceStrings.Device_List_Item_Description, gattDevices.First().Group);
            Title = string.Format(AppResourceStrings.Line_Management_Powdercost_Per_Job_Title, groupStr);
        }

        /// <summary>
        /// Any failure while creating or opening the file is logged and shown as a notice, and
        /// ExternalEmailAppOpened is left true.
        /// </summary>
        private async void Export()
        {
            try
            {
                ExternalEmailAppOpened = true;
                // The file is named after the group of the first device; the helper receives the
                // JobList left by the last stopped job.
                var filePath = await CostPerJobCsvHelper.Instance.CreateCsvFile($"Group_{_gattDevices.First().Group}", _lineManagementPageService.JobList);
                _nativeFileService.OpenFileNative(filePath);
            }
            catch (Exception ex)
            {
                _logger.Error($"CSV Export failed.{Environment.NewLine}{ex.Message}");
                Messenger.Default.Send(new UserNotifyMessage("Info", "The CSV file could not be exported.", true));
            }
        }

        /// <summary>
        /// Devices are handled one after another, each connected, read and disconnected before the
        /// next, so a slow device delays the rest.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            try
            {
                IsBusy = true;
                var norvedexSettings = await _storageService.ReadObjectFromFile<NorvedexSettings>(AppConstants.SettingsFolder, AppConstants.SettingsFilename);
                // Without a settings file the defaults are 10 per kilogram in CHF. decimal.Parse
                // uses the current culture and throws on an empty value.
                var costPerKilogram = norvedexSettings == null ? AppConstants.PowdercostPerKilogram : decimal.Parse(norvedexSettings.PowderCostPerKilogram);
                _currency = norvedexSettings == null ? AppConstants.Currency : norvedexSettings.Currency;
                // Seconds are added up as a long and narrowed to int only for display, while
                // powder is added up as a float of grams.
                long totalCoatingTime = 0;
                var totalPowder = 0f;

                foreach (var gattDevice in _gattDevices)
                {
                    await gattDevice.Connect();
                    var report = await _lineManagementPageService.GetProductivityLifetimeReport(gattDevice);
                    totalCoatingTime += report.ActiveTime;
                    totalPowder += report.AccPowderAmount;
                    // This is skipped when Connect or the report read throws; the general catch
                    // below then disconnects every device through the service.
                    gattDevice.Disconnect();
                }

                // A price per kilogram divided by 1000 gives the price per gram. Example: 10
                // becomes 0.01.
                _powderCostPerGram = costPerKilogram / 1000;

                // Lifetime totals cover every device in the group, not just the current job.
                TotalCoatingTime = UnitHelper.SecondsToReadableTimeString((int)totalCoatingTime);
                TotalPowder = $"{UnitHelper.GramToReadableString((int)totalPowder)}";
                // totalPowder is a float of grams; casting it to decimal keeps the fractional part
                // for the cost calculation.
                TotalCost = $"{UnitHelper.NumberToReadableCurrencyString(Math.Round((decimal)totalPowder * _powderCostPerGram, 1), _currency)}";

                IsBusy = false;
            }
            catch (System.Threading.Tasks.TaskCanceledException ex)
            {
                IsBusy = false;
                _logger.Warn($"A Task was cancelled{Environment.NewLine}{ex.Message}");
            }
            catch (Exception ex)
            {
                // Any other failure shows the exception message to the user, then disconnects all
                // devices and leaves the page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    _logger.Warn($"Failed to initialize view.{Environment.NewLine}{ex.Message}");
                    Messenger.Default.Send(new UserNotifyMessage("Warning", ex.Message, true));
                });
                await _lineManagementPageService.DisconnectFromAllDevicesAsync();
                _navigationService.GoBack();
            }
        }

        public async Task DisconnectFromAllDevicesAsync()
        {
            // The busy flag covers the whole disconnect, so the view can show progress while all
            // devices are released.
            IsBusy = true;
            await _lineManagementPageService.DisconnectFromAllDevicesAsync();
            IsBusy = false;
        }
    }
}
