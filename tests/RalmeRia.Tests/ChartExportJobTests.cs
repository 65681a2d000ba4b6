/*
 * Checks the line-management chart export end to end. The Pair, OpenOverview, OpenMenu and TapMenu
 * helpers come from LineManagementJobTests through using static, and ExportKey selects the export
 * entry in the overview's menu. Each test waits on the view model's PdfCreated and IsBusy flags.
 * It then checks one of these: the PDF in the environment's Documents folder, the share intent,
 * the cancel and restart cycle, or the alert when the file cannot be written.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using RalmeRia.Launcher;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Properties;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xunit;
using static RalmeRia.Tests.LineManagementJobTests;

namespace RalmeRia.Tests
{
    public class ChartExportJobTests
    {
        private const string ExportKey = "LineManagementChartExportPage";

        /// <summary>
        /// Null while another page is on top, because of the as-cast.
        /// </summary>
        private static LineManagementChartExportViewModel ExportViewModel(AppHost app) =>
            app.OnMain(() => (app.CurrentPage as LineManagementChartExportPage)?.ViewModel);

        private static void WaitForPdf(AppHost app) =>
            app.WaitFor(() => app.CurrentPage is LineManagementChartExportPage page && page.ViewModel.PdfCreated && !page.ViewModel.IsBusy);

        [Fact]
        public void Export_statistics_writes_the_units_charts_to_a_pdf_and_opens_it_in_the_share()
        {
            using var env = new TestEnvironment();
            Pair(env);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, ExportKey);
            WaitForPdf(app);

            var vm = ExportViewModel(app);
            Assert.Equal((AppResourceStrings.PDF_Created, AppResourceStrings.Create_PDF), (vm.StatusText, vm.CancelRestartText));
            Assert.True(vm.OpenPdfCommand.CanExecute(null));
            // The name, then the eight charts two to a page.
            var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(env.DocumentsFolder, "OptiStar42.pdf")));
            Assert.StartsWith("%PDF", pdf);
            // \b keeps the /Type /Pages entry out of the count.
            Assert.Equal(4, Regex.Matches(pdf, @"/Type /Page\b").Count);
            Assert.Equal(8, Regex.Matches(pdf, @"/Subtype /Image\b").Count);

            app.OnMain(() => vm.OpenPdfCommand.Execute(null));
            app.WaitForOutput("[intent]");
            // The share intent must carry the PDF as a content URI ending in the same file name
            // under Documents.
            Assert.Matches(@"typ=application/pdf extras=\{android.intent.extra.STREAM=content://[^ ]*/Documents/OptiStar42.pdf", app.Output);
        }

        [Fact]
        public void Cancel_pressed_twice_while_it_runs_stops_it_and_create_pdf_starts_again()
        {
            using var env = new TestEnvironment();
            Pair(env);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            // The menu tap, then two taps on Cancel as soon as the page shows, while its first chart is read.
            LineManagementChartExportViewModel vm = null;
            // Captured inside the queued action, before the taps, to show the export was running
            // with Cancel on its button.
            var shown = default((bool IsBusy, string ButtonText));
            app.OnMain(() =>
            {
                TapMenu(overview, ExportKey);
                // Nested so the taps run two main-thread turns after the menu tap, once the export
                // page is current.
                Device.BeginInvokeOnMainThread(() => Device.BeginInvokeOnMainThread(() =>
                {
                    var running = ((LineManagementChartExportPage)app.CurrentPage).ViewModel;
                    shown = (running.IsBusy, running.CancelRestartText);
                    running.CancelRestartCommand.Execute(null);
                    // The second tap comes while the first is still cancelling; the run must still
                    // end cancelled, not restarted, and without a [crash] line.
                    running.CancelRestartCommand.Execute(null);
                    vm = running;
                }));
            });
            app.WaitFor(() => vm != null && !vm.IsBusy);

            Assert.Equal((true, AppResourceStrings.Cancel), shown);
            Assert.Equal(AppResourceStrings.Chart_Export_Cancellation_Text, vm.StatusText);
            Assert.False(vm.PdfCreated);
            Assert.Equal(AppResourceStrings.Create_PDF, vm.CancelRestartText);
            // A cancelled run leaves no file in Documents.
            Assert.Empty(Directory.GetFiles(env.DocumentsFolder));
            Assert.DoesNotContain("[crash]", app.Output);

            // With the caption back to Create PDF, the same command now starts a new run.
            app.OnMain(() => vm.CancelRestartCommand.Execute(null));
            WaitForPdf(app);
            Assert.True(File.Exists(Path.Combine(env.DocumentsFolder, "OptiStar42.pdf")));
        }

        [Fact]
        public void A_failure_of_the_report_service_shows_its_message_in_an_alert()
        {
            using var env = new TestEnvironment();
            Pair(env);
            // Where the PDF should go there is a folder: the file cannot be written.
            Directory.CreateDirectory(Path.Combine(env.DocumentsFolder, "OptiStar42.pdf"));
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, ExportKey);

            app.WaitForOutput("[alert]");
            // The alert text must name the file that could not be written.
            Assert.Matches(@"\[alert\] [^\n]*OptiStar42\.pdf", app.Output);
            var vm = ExportViewModel(app);
            app.WaitFor(() => !vm.IsBusy);
            // With no PDF created, opening it stays disabled.
            Assert.False(vm.OpenPdfCommand.CanExecute(null));
        }
    }
}
