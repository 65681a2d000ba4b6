/*
 * Drives the running app through the screens for a group of two paired units. It stores both units
 * in group A, opens the group from the line-management list, and then checks the per-unit data
 * page and the group's cost-per-job page. The units' lifetime reports come from the shipped units
 * file, which Units may rewrite before the TestEnvironment starts. Write later puts a new report
 * on a unit while a page is open. Every action runs through OnMain and every wait polls with
 * WaitFor, so assertions read view-model state only after the asynchronous loads have settled.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using GalaSoft.MvvmLight.Ioc;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Helpers;
using RalmeRia.Launcher;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Services.Interfaces;
using RalmeRia.ViewModels.DeviceList;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    /// <summary>
    /// Each test creates its own TestEnvironment and AppHost. The using declarations dispose them
    /// in reverse order, so the app goes before the environment whose folders it uses.
    /// </summary>
    public class LineManagementGroupJobTests
    {
        private const string Lifetime = "2f6e3968-0a05-4994-9098-6e9245699fb3";
        // The lifetime reports (0a05) the shipped units file gives the units 42 and 107.
        private const string Lifetime42 = "40f6b949e0391300c0732600";
        /// <summary>
        /// Unit 107's report sits in the file as a plain "uuid": "hex" pair, while unit 42's sits
        /// in an entry with properties and value fields, so Units needs a separate Replace pattern
        /// for each. String.Replace leaves the text unchanged when a pattern finds nothing, and the
        /// shipped report then stays in force.
        /// </summary>
        private const string Lifetime107 = "e0792f4a70922a0080ee3600";

        // The shipped units with the lifetime reports of 42 and 107 replaced (hex).
        private static string Units(string lifetime42, string lifetime107) =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json"))
                .Replace($"\"{Lifetime}\", \"properties\": \"Read\", \"value\": \"{Lifetime42}\"", $"\"{Lifetime}\", \"properties\": \"Read\", \"value\": \"{lifetime42}\"")
                .Replace($"\"{Lifetime}\": \"{Lifetime107}\"", $"\"{Lifetime}\": \"{lifetime107}\"");

        // A lifetime report: powder in g, coating and power-on time in s.
        private static byte[] Report(float grams, uint active, uint powerOn) =>
            BitConverter.GetBytes(grams).Concat(BitConverter.GetBytes(active)).Concat(BitConverter.GetBytes(powerOn)).ToArray();

        /// <summary>
        /// Report yields 12 bytes: a 4-byte float followed by two 4-byte unsigned ints, in
        /// BitConverter's machine byte order. Hex turns these into the uppercase hex that Units
        /// writes into the file, so reports in the file and reports sent by Write share one layout.
        /// </summary>
        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes);

        // Starts the app with the units 42 and 107 in group A, as Setup stores them, and opens the
        // group from the line-management list.
        private static (AppHost App, IBleGattDevice[] Units) OpenGroupA()
        {
            var app = AppHost.Start();
            // Storage and navigation are used only after the host has reported that the home page
            // appeared.
            app.WaitForOutput("[page] appearing HomePage");
            app.OnMain(async () =>
            {
                var storage = SimpleIoc.Default.GetInstance<IStorageService>();
                foreach (var id in new[] { "6c1e0f5a-0000-4000-8000-000000000001", "6c1e0f5a-0000-4000-8000-000000000002" })
                    await storage.WriteObjectToFile(new OptistarDevice(Guid.Parse(id), "stored", DeviceGroup.A), "Folder_PairedDevices", id);
            });
            app.OnMain(() => App.Locator.Home.NavigateToLineManagementCommand.Execute(null));
            // Both records must have been read before the group row counts two units; Single below
            // then relies on there being exactly one group row.
            app.WaitFor(() => app.CurrentPage is LineManagementPage page && page.ViewModel.Items.OfType<DeviceListItemGroup>().Any(g => g.Count == 2));
            var group = app.OnMain(() => ((LineManagementPage)app.CurrentPage).ViewModel.Items.OfType<DeviceListItemGroup>().Single());
            // The group row enumerates its units in list order. They are copied before the tap, so
            // units[0] is 42 and units[1] is 107, as the first test's refresh shows.
            var units = group.ToArray();
            Tap(app, group);
            app.WaitFor(() => app.CurrentPage is LineManagementMultiNavigationOverviewPage);
            return (app, units);
        }

        // A tap on a list row, as the list's renderer reports it.
        private static void Tap(AppHost app, object item) => app.OnMain(() =>
        {
            var content = ((ContentPage)app.CurrentPage).Content;
            var list = content as ListView ?? ((Layout<View>)content).Children.OfType<ListView>().Single();
            var index = list.ItemsSource.Cast<object>().ToList().IndexOf(item);
            // NotifyRowTapped goes down the same ItemTapped path as a real tap. An item missing
            // from ItemsSource gives index -1, so the TemplatedItems lookup throws rather than
            // tapping a wrong row.
            list.NotifyRowTapped(index, list.TemplatedItems[index]);
        });

        private static T ViewModel<T>(AppHost app) => app.OnMain(() => (T)app.CurrentPage.BindingContext);

        private static LineManagementMultiDataViewModel OpenData(AppHost app)
        {
            var overview = ViewModel<LineManagementMultiNavigationOverviewViewModel>(app);
            Tap(app, overview.ListItems.Single(x => x.Name == "OptiStar data"));
            // The data page counts as ready only when it is no longer busy and holds a row for
            // each of the two units.
            app.WaitFor(() => app.CurrentPage is LineManagementMultiDataPage page && !page.ViewModel.IsBusy && page.ViewModel.Items.Count == 2);
            return ViewModel<LineManagementMultiDataViewModel>(app);
        }

        // The coating line runs: the units' lifetime reports move on.
        private static void Write(AppHost app, IBleGattDevice unit, byte[] report) => app.OnMain(async () =>
        {
            // The unit is connected before the write. The Assert fails the test if the helper
            // reports that the write did not succeed.
            await unit.Connect();
            Assert.True(await new CharacteristicHelper(unit, Guid.Parse("2f6e3968-0a00-4994-9098-6e9245699fb3")).WriteCharacteristicAsync(Guid.Parse(Lifetime), report));
        });

        [Fact]
        public void OptiStar_data_lists_each_unit_with_the_group_average_reloads_and_opens_a_unit()
        {
            using var env = new TestEnvironment();
            var (app, units) = OpenGroupA();
            using var _ = app;
            Assert.Equal("Group A", app.OnMain(() => app.CurrentPage.Title));
            Assert.Equal(new[] { "OptiStar data", "Cost per job" }, ViewModel<LineManagementMultiNavigationOverviewViewModel>(app).ListItems.Select(x => x.Name));

            var data = OpenData(app);

            // 42: 1,260,000 s of 2,520,000 s; 107: 2,790,000 s of 3,600,000 s.
            Assert.Equal(new[] { "OptiStar 42 350 50", "OptiStar 107 775 77.5" }, data.Items.Select(x => $"{x.Name} {x.Hours} {x.Percentage}"));
            // 562.5 = (350 + 775) / 2, and 63.8 is (50 + 77.5) / 2 = 63.75 rounded to one decimal.
            Assert.Equal(("562.5", "63.8"), (data.TotalProductiveHours, data.PercentageProductiveHours));
            Assert.All(data.Items, x => Assert.False(x.IsBusyHours || x.IsBusyPercentage));

            // New report for unit 42: 36000 s of coating out of 72000 s powered on, which is 10 h
            // and 50 %.
            Write(app, units[0], Report(0, 36000, 72000));
            app.OnMain(() => data.RefreshCommand.Execute(null));
            app.WaitFor(() => !data.IsBusy && data.Items.Count == 2);
            // Unit 107 is unchanged, so the average becomes (10 + 775) / 2 = 392.5 while the
            // percentage stays (50 + 77.5) / 2.
            Assert.Equal(new[] { "10", "775" }, data.Items.Select(x => x.Hours));
            Assert.Equal(("392.5", "63.8"), (data.TotalProductiveHours, data.PercentageProductiveHours));

            Tap(app, data.Items[1]);
            app.WaitFor(() => app.CurrentPage is LineManagementOptiStarOverviewPage page && page.Title == "OptiStar 107");
        }

        [Fact]
        public void OptiStar_data_gives_a_notice_for_a_unit_that_fails_to_load_and_stops_its_spinner()
        {
            // Unit 107's report value becomes an empty string, so it carries no bytes, while unit
            // 42 keeps its shipped report.
            using var env = new TestEnvironment(Units(Lifetime42, ""));
            var (app, _) = OpenGroupA();
            using var __ = app;

            var data = OpenData(app);

            app.WaitForOutput("[toast] Loading failed for device with ID [OptiStar 107]");
            // The failed row has null hours rather than zero, so it does not pull the average
            // down.
            Assert.Equal(new[] { "350", null }, data.Items.Select(x => x.Hours));
            Assert.All(data.Items, x => Assert.False(x.IsBusyHours || x.IsBusyPercentage));
            // The average is over the units that loaded.
            Assert.Equal(("350", "50"), (data.TotalProductiveHours, data.PercentageProductiveHours));
        }

        [Fact]
        public void Group_cost_per_job_sums_the_units_and_exports_the_group_csv_to_the_share()
        {
            // Totals: 3600 + 7200 = 10800 s = 3 hours and 1000 + 2000 = 3000 g = 3.00 kg. The
            // 30.00 CHF implies the default price of 10 per kg.
            using var env = new TestEnvironment(Units(Hex(Report(1000, 3600, 7200)), Hex(Report(2000, 7200, 7200))));
            var (app, units) = OpenGroupA();
            using var _ = app;
            var overview = ViewModel<LineManagementMultiNavigationOverviewViewModel>(app);
            Tap(app, overview.ListItems.Single(x => x.Name == "Cost per job"));
            app.WaitFor(() => app.CurrentPage is LineManagementMultiPowdercostPerJobPage page && page.Title == "Group A - Cost per job");
            var job = ViewModel<LineManagementMultiPowdercostPerJobViewModel>(app);
            // TotalCost stays null until the totals are computed, so waiting on it avoids reading
            // half-loaded figures.
            app.WaitFor(() => !job.IsBusy && job.TotalCost != null);
            Assert.Equal(("3 hours", "3.00 kg", "30.00 CHF"), (job.TotalCoatingTime, job.TotalPowder, job.TotalCost));

            app.OnMain(() => job.StartStopCommand.Execute(null));
            app.WaitFor(() => job.JobIsRunning);
            // The first StartStop starts the job, and export stays disabled while the job runs.
            Assert.False(app.OnMain(() => job.ExportCommand.CanExecute(null)));
            Write(app, units[0], Report(1600, 4200, 7800));
            Write(app, units[1], Report(3400, 9000, 9000));
            app.OnMain(() => job.StartStopCommand.Execute(null));
            app.WaitFor(() => !job.JobIsRunning);

            // The job deltas are 600 + 1800 = 2400 s = 40 minutes and 600 + 1400 = 2000 g. At 10
            // per kg that gives 20.00 CHF.
            Assert.Equal(("40 minutes", "2.00 kg", "20.00 CHF"), (job.JobDuration, job.JobPowderAmount, job.JobCost));
            // Totals: 10800 + 2400 = 13200 s = 3 hours, 40 minutes, and 3000 + 2000 = 5000 g.
            Assert.Equal(("3 hours, 40 minutes", "5.00 kg", "50.00 CHF"), (job.TotalCoatingTime, job.TotalPowder, job.TotalCost));

            app.OnMain(() => job.ExportCommand.Execute(null));
            app.WaitForOutput("typ=text/csv");
            // Single asserts that the export wrote exactly one file into the documents folder.
            var csv = Directory.GetFiles(env.DocumentsFolder).Single();
            Assert.Matches(@"^Group_A_\d{14}\.csv$", Path.GetFileName(csv));
            Assert.Contains("OptiStar 42;", File.ReadAllText(csv));
            Assert.Contains("OptiStar 107;", File.ReadAllText(csv));
            // The group row leaves the unit, start and stop columns empty, then carries the job
            // figures, an empty column and the totals.
            Assert.Contains(";;;40 minutes;2.00 kg;;3 hours, 40 minutes;5.00 kg", File.ReadAllText(csv));
            // Back from the share the page appears again with the job's figures.
            app.WaitFor(() => app.Output.LastIndexOf("[page] appearing LineManagementMultiPowdercostPerJobPage") > app.Output.IndexOf("typ=text/csv"));
            // The wait lets any reload that runs when the page appears finish before the figures
            // are compared.
            app.WaitForIdle();
            Assert.Equal(("40 minutes", "2.00 kg", "20.00 CHF"), (job.JobDuration, job.JobPowderAmount, job.JobCost));
            Assert.Equal("5.00 kg", job.TotalPowder);
        }
    }
}
