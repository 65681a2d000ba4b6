/*
 * Builds eight charts from a Bluetooth device, two series of four periods each (hourly, daily,
 * monthly, annual), turns each chart into a stream and hands all of them to the report service,
 * which writes a PDF and returns its path. Initialize must run first, because the chart reads and
 * the file name use the stored device. It then awaits the first export. CancelRestartCommand
 * either cancels the running export's token or resets and starts a new one. The IsBusy setter
 * drives the button and status texts, and PdfCreated gates OpenPdfCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.Properties;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.LineManagement
{
    /// <summary>
    /// Builds four productivity and four powder-usage charts from the device, renders them into a
    /// PDF and lets the user open it. A single button both cancels and restarts.
    /// </summary>
    public class LineManagementChartExportViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the height argument to each of the eight CreateChart calls below.
        /// </summary>
        private const int MinimumChartHeight = 210;

        private readonly IChartReportService _chartReportService;
        private readonly INativeFileService _nativeFileService;
        private readonly INorvedexDialogService _dialogService;
        private readonly ILogger _logger;
        private bool _isBusy;
        private string _cancelRestartText;
        private bool _pdfCreated;
        /// <summary>
        /// Replaced at the start of each CreatePdf run and disposed in that run's finally block.
        /// CancelRestart calls Cancel on it only while IsBusy is true.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Set only when the report service succeeds. A restart leaves the old path here, but
        /// PdfCreated turning false keeps OpenPdfCommand disabled until a new path is stored.
        /// </summary>
        private string _pdfPath;
        private string _statusText;
        private IBleGattDevice _bleGattDevice;

        public LineManagementChartExportViewModel(IChartReportService chartReportService,
            ILogger logger,
            INativeFileService nativeFileService,
            INorvedexDialogService dialogService)
        {
            _chartReportService = chartReportService ?? throw new ArgumentNullException(nameof(chartReportService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _nativeFileService = nativeFileService ?? throw new ArgumentNullException(nameof(nativeFileService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            // Has no can-execute check, so the button stays enabled whether busy or idle;
            // CancelRestart decides whether to cancel or restart.
            CancelRestartCommand = new RelayCommand(CancelRestart, false);
            // Enabled only once a PDF exists, so _pdfPath is set before this runs.
            OpenPdfCommand = new RelayCommand(() => { _nativeFileService.OpenFileNative(_pdfPath); }, () => PdfCreated, false);
            // This text is replaced as soon as Initialize runs CreatePdf, because setting IsBusy
            // to true switches the text to Cancel.
            CancelRestartText = AppResourceStrings.Open_PDF;
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                // The bool that Set returns is ignored here, so both texts are reassigned even
                // when IsBusy did not change.
                Set(ref _isBusy, value);
                // While busy the button cancels; otherwise it restarts creation.
                CancelRestartText = value ? AppResourceStrings.Cancel : AppResourceStrings.Create_PDF;
                if (value)
                {
                    StatusText = AppResourceStrings.Creating_PDF;
                }
                else
                {
                    // Going idle without a PDF is reported as cancellation, also when the export
                    // failed.
                    StatusText = PdfCreated
                                     ? AppResourceStrings.PDF_Created
                                     : AppResourceStrings.Chart_Export_Cancellation_Text;
                }
            }
        }

        public bool PdfCreated
        {
            get => _pdfCreated;
            private set
            {
                // Only a real change raises CanExecuteChanged for OpenPdfCommand.
                if (Set(ref _pdfCreated, value))
                {
                    OpenPdfCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string CancelRestartText
        {
            get => _cancelRestartText;
            private set => Set(ref _cancelRestartText, value);
        }

        public string StatusText
        {
            get => _statusText;
            private set => Set(ref _statusText, value);
        }

        public RelayCommand CancelRestartCommand { get; }
        public RelayCommand OpenPdfCommand { get; }

        public async Task Initialize(IBleGattDevice bleGattDevice)
        {
            // Stored for every later restart as well, since CreatePdf reads this field instead of
            // taking a parameter.
            _bleGattDevice = bleGattDevice ?? throw new ArgumentNullException(nameof(bleGattDevice));
            Title = bleGattDevice.Name;
            // The returned task completes only after the first export has finished, been cancelled
            // or failed, because CreatePdf handles those outcomes itself.
            await CreatePdf();
        }

        /// <summary>
        /// This is async void because RelayCommand takes an Action. The awaited CreatePdf catches
        /// exceptions thrown in its try body.
        /// </summary>
        private async void CancelRestart()
        {
            if (IsBusy)
            {
                // Cancellation is checked only between chart steps, so a chart read already
                // running finishes first.
                _tokenSource.Cancel();
            }
            else
            {
                // Disables OpenPdfCommand at once. CreatePdf repeats the reset after IsBusy is
                // set, and that second reset then changes nothing.
                PdfCreated = false;
                await CreatePdf();
            }
        }

        private async Task CreatePdf()
        {
            try
            {
                // IsBusy is set before PdfCreated is reset, so the status text is computed while
                // busy and does not show a stale result.
                IsBusy = true;
                PdfCreated = false;
                // Every run gets a new source so a cancelled token is never reused.
                _tokenSource = new CancellationTokenSource();
                var ct = _tokenSource.Token;

                // All four productivity charts are read before any powder chart. A cancel lands as
                // an OperationCanceledException from the next ThrowIfCancellationRequested and is
                // swallowed by the empty catch, so the status ends as the cancellation text.
                var prodStreams = await GetProductivityStreamsAsync(ct);
                var powderStreams = await GetPowderStreamsAsync(ct);

                // Bundles the device name with both dictionaries. The dictionary keys are what the
                // report service receives for each chart.
                var chartStreams = new OptiStarChartStreams(_bleGattDevice.Name, prodStreams, powderStreams);

                // Spaces are removed from the device name for the file name, for example "Line 1"
                // gives "Line1.pdf".
                Result<string> result = await _chartReportService.CreatePdfAndGetFilePath($"{_bleGattDevice.Name.Replace(" ", "")}.pdf", chartStreams, ct);

                // On failure the Error text is shown in an alert and PdfCreated stays false, so
                // the IsBusy setter in finally reports the cancellation text.
                if (result.IsSuccess)
                {
                    _pdfPath = result.Value;
                    PdfCreated = true;
                }
                else
                {
                    await _dialogService.AlertAsync(result.Error);
                }
            }
            catch (OperationCanceledException)
            { }
            catch (Exception e)
            {
                // The full exception goes only to the debug log, while the user sees a fixed error
                // title and message.
                _logger.Debug(e.ToString());
                await _dialogService.AlertAsync(AppResourceStrings.Chart_Export_Error_Text, AppResourceStrings.Chart_Export_Error_Title);
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so each source is disposed by
                // the run that created it.
                _tokenSource.Dispose();
                // The IsBusy setter on the next line assigns this same text again when value is
                // false.
                CancelRestartText = AppResourceStrings.Create_PDF;
                // This runs last so the status text reflects whether PdfCreated was set.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Dictionary keys name the charts for the report service; adding the same key twice would
        /// throw.
        /// </summary>
        private async Task<IDictionary<string, Stream>> GetProductivityStreamsAsync(CancellationToken ct)
        {
            // Each chart is read from the device, built, and converted with GetStream in a fixed
            // order: hourly, daily, monthly, annual. The resulting streams live in this dictionary
            // until they are passed on.
            var prodStreams = new Dictionary<string, Stream>();

            // The check comes before each read and none follows the annual read. A cancel issued
            // while the annual chart is loading still returns all four streams, and cancellation
            // then shows up only at the first powder check.
            ct.ThrowIfCancellationRequested();
            // creating productivity(hourly) chart
            var productivityHourlyViewmodel = await ChartHelper.GetProductivityChartData(AppConstants.ProductivityDataHourly, _bleGattDevice);
            // All four productivity charts share the Productivity_In_Percent y-axis label and
            // differ only in period constant, titles and x-axis label.
            var productivityHourlyChart = ChartHelper.CreateChart(AppResourceStrings.Hourly, AppResourceStrings.Hours, AppResourceStrings.Productivity_In_Percent, Color.FromHex("ffffff"), Color.Black, productivityHourlyViewmodel, MinimumChartHeight, false);
            prodStreams.Add("ProdHourly", productivityHourlyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating productivity(daily) chart
            var productivityDailyViewmodel = await ChartHelper.GetProductivityChartData(AppConstants.ProductivityDataDaily, _bleGattDevice);
            var productivityDailyChart = ChartHelper.CreateChart(AppResourceStrings.Daily, AppResourceStrings.Days, AppResourceStrings.Productivity_In_Percent, Color.FromHex("ffffff"), Color.Black, productivityDailyViewmodel, MinimumChartHeight, false);
            prodStreams.Add("ProdDaily", productivityDailyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating productivity(monthly) chart
            var productivityMonthlyViewmodel = await ChartHelper.GetProductivityChartData(AppConstants.ProductivityDataMonthly, _bleGattDevice);
            var productivityMonthlyChart = ChartHelper.CreateChart(AppResourceStrings.Monthly, AppResourceStrings.Months, AppResourceStrings.Productivity_In_Percent, Color.FromHex("ffffff"), Color.Black, productivityMonthlyViewmodel, MinimumChartHeight, false);
            prodStreams.Add("ProdMonthly", productivityMonthlyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating productivity(annual) chart
            var productivityAnnualViewmodel = await ChartHelper.GetProductivityChartData(AppConstants.ProductivityDataAnnual, _bleGattDevice);
            var productivityAnnualChart = ChartHelper.CreateChart(AppResourceStrings.Annual, AppResourceStrings.Years, AppResourceStrings.Productivity_In_Percent, Color.FromHex("ffffff"), Color.Black, productivityAnnualViewmodel, MinimumChartHeight, false);
            prodStreams.Add("ProdAnnual", productivityAnnualChart.GetStream());

            return prodStreams;
        }
        /// <summary>
        /// Follows the same pattern as GetProductivityStreamsAsync. Its keys are prefixed with
        /// Powder so they stay distinct from the Prod keys inside OptiStarChartStreams.
        /// </summary>
        private async Task<IDictionary<string, Stream>> GetPowderStreamsAsync(CancellationToken ct)
        {
            var powderStreams = new Dictionary<string, Stream>();

            ct.ThrowIfCancellationRequested();
            // creating powder consumption(hourly) chart
            var bleHourly = await ChartHelper.GetPowderChartData(AppConstants.ProductivityDataHourly, _bleGattDevice);
            // The y-axis label comes from ChartHelper.GetYAxisText on each call, not from a fixed
            // resource string.
            var powderUsageHourlyChart = ChartHelper.CreateChart(AppResourceStrings.Hourly, AppResourceStrings.Hours, ChartHelper.GetYAxisText(), Color.FromHex("ffffff"), Color.Black, bleHourly, MinimumChartHeight, false);
            powderStreams.Add("PowderHourly", powderUsageHourlyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating powder consumption(daily) chart
            var bleDaily = await ChartHelper.GetPowderChartData(AppConstants.ProductivityDataDaily, _bleGattDevice);
            var powderUsageDailyChart = ChartHelper.CreateChart(AppResourceStrings.Daily, AppResourceStrings.Days, ChartHelper.GetYAxisText(), Color.FromHex("ffffff"), Color.Black, bleDaily, MinimumChartHeight, false);
            powderStreams.Add("PowderDaily", powderUsageDailyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating powder consumption(monthly) chart
            var bleMonthly = await ChartHelper.GetPowderChartData(AppConstants.ProductivityDataMonthly, _bleGattDevice);
            var powderUsageMonthlyChart = ChartHelper.CreateChart(AppResourceStrings.Monthly, AppResourceStrings.Months, ChartHelper.GetYAxisText(), Color.FromHex("ffffff"), Color.Black, bleMonthly, MinimumChartHeight, false);
            powderStreams.Add("PowderMonthly", powderUsageMonthlyChart.GetStream());

            ct.ThrowIfCancellationRequested();

            // creating powder consumption(annual) chart
            var bleAnnual = await ChartHelper.GetPowderChartData(AppConstants.ProductivityDataAnnual, _bleGattDevice);
            var powderUsageAnnualChart = ChartHelper.CreateChart(AppResourceStrings.Annual, AppResourceStrings.Years, ChartHelper.GetYAxisText(), Color.FromHex("ffffff"), Color.Black, bleAnnual, MinimumChartHeight, false);
            powderStreams.Add("PowderAnnual", powderUsageAnnualChart.GetStream());
            // No cancellation check follows the annual read, so a cancel during that read lets
            // CreatePdf go on to the report service with the token that was already cancelled.
            return powderStreams;
        }
    }
}
