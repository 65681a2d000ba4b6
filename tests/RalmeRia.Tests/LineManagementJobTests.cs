/*
 * Exercises the screens of a single paired unit. Pair writes the unit's stored record,
 * OpenOverview walks from the home page to the unit's overview, and each test then opens one menu
 * page from there. Test data comes from the shipped units file, with chosen characteristic values
 * of unit 042 swapped in by UnitsWith before the TestEnvironment starts. More data comes from a
 * settings file written by Settings. UnitCoats moves the unit's lifetime counters while a page is
 * open, and the job page reads them when the job is stopped. Pair, OpenOverview, OpenMenu and
 * TapMenu are internal, so the rest of the test assembly can reach them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json.Nodes;
using Plugin.BluetoothLE;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Properties;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.LineManagement;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    public class LineManagementJobTests
    {
        /// <summary>
        /// Id of the one unit these tests pair. UnitsWith finds its entry by this id, and Pair
        /// names the record file after it.
        /// </summary>
        private const string Unit042 = "6c1e0f5a-0000-4000-8000-000000000001";

        // The shipped units file with some characteristic values of unit 042 replaced.
        private static string UnitsWith(params (string Characteristic, string Hex)[] values)
        {
            var file = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json")));
            // Single throws unless the file holds exactly one unit with this id.
            var unitValues = file["units"].AsArray().Single(u => (string)u["id"] == Unit042)["values"];
            // Each key is the full characteristic UUID built from the given four-hex segment. The
            // JsonObject indexer overwrites an existing value or adds a new one.
            foreach (var (characteristic, hex) in values)
                unitValues[$"2f6e3968-{characteristic}-4994-9098-6e9245699fb3"] = hex;
            return file.ToJsonString();
        }

        // The unit as Setup leaves it paired: its record in Folder_PairedDevices (the OS holds the bond).
        internal static void Pair(TestEnvironment env)
        {
            var folder = Path.Combine(env.AppDataFolder, "Folder_PairedDevices");
            Directory.CreateDirectory(folder);
            // The record holds the stored name, the id and a numeric group. CreateDirectory does
            // nothing if the folder already exists.
            File.WriteAllText(Path.Combine(folder, Unit042), $$"""{"Name": "stored", "Id": "{{Unit042}}", "Group": 0}""");
        }

        // Home -> Line Management tile -> tap the unit: its overview once the lifetime report is shown.
        internal static (LineManagementOptiStarOverviewPage Page, IBleGattDevice Unit) OpenOverview(AppHost app)
        {
            app.WaitFor(() => app.CurrentPage is HomePage);
            app.OnMain(() => ((HomeViewModel)app.CurrentPage.BindingContext).NavigateToLineManagementCommand.Execute(null));
            // The list must have loaded the paired unit before Single picks it.
            app.WaitFor(() => app.CurrentPage is LineManagementPage page && ((LineManagementViewModel)page.BindingContext).Items.Any());
            var unit = app.OnMain(() =>
            {
                var item = ((LineManagementViewModel)app.CurrentPage.BindingContext).Items.Single();
                ((LineManagementViewModel)app.CurrentPage.BindingContext).ItemTapCommand.Execute(item);
                // The tapped item must hold exactly one device, and that device is the unit the
                // tests later watch and write to.
                return item.Devices.Single();
            });
            // CoatingTimeHours shows "-" until the lifetime report is read, so waiting past it
            // ensures the overview figures are final.
            app.WaitFor(() => app.CurrentPage is LineManagementOptiStarOverviewPage page && !page.Vm.IsBusy && page.Vm.CoatingTimeHours != "-");
            return (app.OnMain(() => (LineManagementOptiStarOverviewPage)app.CurrentPage), unit);
        }

        // Settings as the Settings page saves them (Folder_Settings/NorvedexSettingsFile).
        private static void Settings(TestEnvironment env, string price, string currency, params int[] hours)
        {
            var folder = Path.Combine(env.AppDataFolder, "Folder_Settings");
            Directory.CreateDirectory(folder);
            // hours must hold at least four values, in the order sleeve, nozzle, electrode holder,
            // hose; fewer makes the indexing throw. All values are stored as JSON strings.
            File.WriteAllText(Path.Combine(folder, "NorvedexSettingsFile"),
                $$"""{"PowderCostPerKilogram": "{{price}}", "Currency": "{{currency}}", "InjectorInsertSleeve": "{{hours[0]}}", "GunNozzle": "{{hours[1]}}", "GunElectrodeHolder": "{{hours[2]}}", "PowderHose": "{{hours[3]}}"}""");
        }

        // The unit works on: its lifetime counters (0a05) advance.
        private static void UnitCoats(AppHost app, IBleGattDevice unit, string lifetimeHex) => app.OnMain(async () =>
        {
            await unit.ConnectAsync();
            // The connection is opened for the write and closed again afterwards. Unlike Write in
            // the group tests, the write's result is not asserted.
            await new CharacteristicHelper(unit, Guid.Parse("2f6e3968-0a00-4994-9098-6e9245699fb3"))
                .WriteCharacteristicAsync(Guid.Parse("2f6e3968-0a05-4994-9098-6e9245699fb3"), Convert.FromHexString(lifetimeHex));
            unit.Disconnect();
        });

        // The chart the page shows once it holds the view titled so.
        private static SfChart WaitForChart(AppHost app, string title)
        {
            // The page's content is the chart itself. Matching on the title waits until the chart
            // for the requested period is in place after a toolbar tap.
            app.WaitFor(() => app.CurrentPage is ContentPage page && page.Content is SfChart chart && chart.Title.Text == title);
            return app.OnMain(() => (SfChart)((ContentPage)app.CurrentPage).Content);
        }

        /// <summary>
        /// The chart must have exactly one series whose items are ChartDataModel points; their Y
        /// values are the column heights in series order.
        /// </summary>
        private static double[] Columns(SfChart chart) =>
            ((IEnumerable<ChartDataModel>)chart.Series.Single().ItemsSource).Select(p => p.YValue).ToArray();

        // A tap on a toolbar item of the current page.
        private static void Toolbar(AppHost app, string text) =>
            app.OnMain(() => ((IMenuItemController)app.CurrentPage.ToolbarItems.Single(t => t.Text == text)).Activate());

        // A tap on a menu row of the overview, as the list view selects it.
        internal static void OpenMenu(AppHost app, LineManagementOptiStarOverviewPage overview, string key) => app.OnMain(() => TapMenu(overview, key));

        /// <summary>
        /// Setting SelectedItem is how the list view reports a selection, so the tap goes through
        /// the page's own selection handling. The call must run on the main thread, which OpenMenu
        /// provides.
        /// </summary>
        internal static void TapMenu(LineManagementOptiStarOverviewPage overview, string key) =>
            overview.FindByName<ListView>("ChartList").SelectedItem = overview.Vm.ListItems.Single(x => x.NavigationIdentifier == key);

        [Fact]
        public void Overview_shows_coating_hours_and_percent_keeps_the_unit_for_a_menu_page_and_home_disconnects()
        {
            // Lifetime report (0a05): powder 1523400 g, ActiveTime 1234567 s, PowerOnTime 5000000 s.
            using var env = new TestEnvironment(UnitsWith(("0a05", "40f6b94987d61200404b4c00")));
            Pair(env);
            using var app = AppHost.Start();

            var (overview, unit) = OpenOverview(app);

            Assert.Equal("OptiStar 42", overview.Title);
            // 1234567 s / 3600 = 342.935 h, shown as 342.9. 1234567 / 5000000 = 24.69 %, shown as
            // 24.7.
            Assert.Equal("342.9", overview.Vm.CoatingTimeHours);
            Assert.Equal("24.7", overview.Vm.CoatingTimePercent);
            Assert.True(unit.IsConnected);
            var statuses = new List<ConnectionStatus>();
            // Records every status change of the connected device from here on, to show whether
            // opening a menu page drops the connection.
            using var watch = CrossBleAdapter.Current.GetConnectedDevices().Wait().Single().WhenStatusChanged().Subscribe(statuses.Add);

            OpenMenu(app, overview, "LineManagementMaintenanceCountersPage");
            app.WaitFor(() => app.CurrentPage is LineManagementMaintenanceCounterPage page && !((LineManagementMaintenanceCounterViewModel)page.BindingContext).IsBusy);
            Assert.DoesNotContain(ConnectionStatus.Disconnected, statuses);

            app.OnMain(() => app.CurrentPage.Navigation.PopAsync());
            // Popping back returns to the same overview instance, and its figures are still shown.
            app.WaitFor(() => app.CurrentPage == overview && overview.Vm.CoatingTimeHours == "342.9");
            app.OnMain(() => app.CurrentPage.Navigation.PopToRootAsync());
            // Only the return to the home page ends the unit's connection.
            app.WaitFor(() => app.CurrentPage is HomePage && !unit.IsConnected);
        }

        [Fact]
        public void Productivity_chart_opens_hourly_and_the_toolbar_switches_to_daily_monthly_annual_duty_cycles()
        {
            using var env = new TestEnvironment();
            Pair(env);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, "LineManagementProductivityChartPage");

            // The duty cycles (5th byte) of the unit's 5-byte records, one column per record.
            var hourly = WaitForChart(app, AppResourceStrings.Hourly);
            Assert.Equal("OptiStar 42 - Productivity", app.CurrentPage.Title);
            // Hourly view: 24 columns, one per hour of the day.
            Assert.Equal(new double[] { 0, 0, 0, 0, 0, 0, 35, 80, 90, 95, 50, 20, 75, 85, 97, 60, 25, 0, 0, 0, 0, 0, 0, 0 }, Columns(hourly));
            Assert.Equal((AppResourceStrings.Hours, AppResourceStrings.Productivity_In_Percent), (hourly.PrimaryAxis.Title.Text, hourly.SecondaryAxis.Title.Text));
            Toolbar(app, AppResourceStrings.Daily);
            var daily = WaitForChart(app, AppResourceStrings.Daily);
            // The daily view has seven columns, the monthly view twelve and the annual view three.
            Assert.Equal(new double[] { 52, 62, 43, 69, 38, 0, 0 }, Columns(daily));
            Assert.Equal(AppResourceStrings.Days, daily.PrimaryAxis.Title.Text);
            Toolbar(app, AppResourceStrings.Monthly);
            Assert.Equal(new double[] { 48, 45, 53, 46, 50, 37, 21, 49, 52, 54, 46, 34 }, Columns(WaitForChart(app, AppResourceStrings.Monthly)));
            Toolbar(app, AppResourceStrings.Annual);
            var annual = WaitForChart(app, AppResourceStrings.Annual);
            Assert.Equal(new double[] { 44, 49, 51 }, Columns(annual));
            Assert.Equal(AppResourceStrings.Years, annual.PrimaryAxis.Title.Text);
        }

        [Fact]
        public void Powder_chart_shows_kg_with_two_decimals_when_a_slot_is_over_1000_g_else_g()
        {
            // Daily (0a02): 500.5 g and 1000 g, no slot over 1000 g.
            using var env = new TestEnvironment(UnitsWith(("0a02", "0040fa430a00007a4414")));
            Pair(env);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, "LineManagementPowderChartPage");

            var hourly = WaitForChart(app, AppResourceStrings.Hourly);
            // Hourly slots reach 1.17 kg, which is over 1000 g, so the whole series is shown in
            // kg.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0.42, 0.96, 1.08, 1.14, 0.6, 0.24, 0.9, 1.02, 1.17, 0.72, 0.3, 0, 0, 0, 0, 0, 0, 0 }, Columns(hourly));
            Assert.Equal(AppResourceStrings.Powderflow_Kg, hourly.SecondaryAxis.Title.Text);
            Toolbar(app, AppResourceStrings.Daily);
            var daily = WaitForChart(app, AppResourceStrings.Daily);
            // Both daily slots stay at or below 1000 g, so the values stay in grams and the axis
            // switches to the gram title.
            Assert.Equal(new[] { 500.5, 1000 }, Columns(daily));
            Assert.Equal((AppResourceStrings.Days, AppResourceStrings.Powderflow_G), (daily.PrimaryAxis.Title.Text, daily.SecondaryAxis.Title.Text));
            Toolbar(app, AppResourceStrings.Monthly);
            Assert.Equal(126, Columns(WaitForChart(app, AppResourceStrings.Monthly))[0]);
            Toolbar(app, AppResourceStrings.Annual);
            var annual = WaitForChart(app, AppResourceStrings.Annual);
            Assert.Equal(new double[] { 1290, 1438, 1502 }, Columns(annual));
            Assert.Equal(AppResourceStrings.Powderflow_Kg, annual.SecondaryAxis.Title.Text);
        }

        [Fact]
        public void Cost_per_job_measures_a_job_at_the_default_price_and_exports_it_as_csv_to_the_share()
        {
            using var env = new TestEnvironment();
            Pair(env);
            using var app = AppHost.Start();
            var (overview, unit) = OpenOverview(app);
            OpenMenu(app, overview, "LineManagementPowdercostPerJobPage");
            app.WaitFor(() => app.CurrentPage is LineManagementPowdercostPerJobPage page && ((LineManagementPowdercostPerJobViewModel)page.BindingContext).TotalCost != null);
            var vm = app.OnMain(() => (LineManagementPowdercostPerJobViewModel)app.CurrentPage.BindingContext);

            // Lifetime: 1260000 s, 1523400 g; 10 CHF per kg.
            Assert.Equal(("350 hours", "1523.40 kg", "15234.00 CHF"), (vm.TotalCoatingTime, vm.TotalPowder, vm.TotalCost));
            // No job has run yet, so the duration shows "-" and export is disabled.
            Assert.Equal("-", vm.JobDuration);
            Assert.False(vm.ExportCommand.CanExecute(null));

            app.OnMain(() => vm.StartStopCommand.Execute(null));
            app.WaitFor(() => vm.JobIsRunning);
            Assert.False(vm.ExportCommand.CanExecute(null));
            // 3725 s and 2500 g later.
            UnitCoats(app, unit, "6044ba496d48130060832600");
            app.OnMain(() => vm.StartStopCommand.Execute(null));
            app.WaitFor(() => !vm.JobIsRunning && vm.JobDuration != "-");

            // 3725 s = 1 hour, 2 minutes, 5 seconds. 2500 g = 2.50 kg, which costs 25.00 CHF at 10
            // per kg.
            Assert.Equal(("1 hour, 2 minutes, 5 seconds", "2.50 kg", "25.00 CHF"), (vm.JobDuration, vm.JobPowderAmount, vm.JobCost));
            // 1260000 + 3725 = 1263725 s = 351 hours, 2 minutes, 5 seconds. 1523.4 + 2.5 = 1525.90
            // kg, and times 10 that is 15259.00 CHF.
            Assert.Equal(("351 hours, 2 minutes, 5 seconds", "1525.90 kg", "15259.00 CHF"), (vm.TotalCoatingTime, vm.TotalPowder, vm.TotalCost));
            Assert.True(vm.ExportCommand.CanExecute(null));

            app.OnMain(() => vm.ExportCommand.Execute(null));
            // The share is sent as an intent, and its output line carries the MIME type and file
            // name checked below.
            app.WaitForOutput("[intent]");
            var csv = Directory.GetFiles(env.DocumentsFolder).Single();
            // The file name is the unit's name with its space removed, followed by a 14-digit
            // stamp.
            Assert.Matches(@"^OptiStar42_\d{14}\.csv$", Path.GetFileName(csv));
            Assert.Contains("text/csv", app.Output);
            Assert.Contains(Path.GetFileName(csv), app.Output);
            var lines = File.ReadAllLines(csv);
            Assert.Equal("OptiStar Nr.;Start;Stop;Job-Duration;Job-Powderflow;;Duration-Total;Powderflow-Total", lines[0]);
            // Start and stop are checked only for digits, dots, spaces and colons, since their
            // values depend on the clock.
            Assert.Matches(@"^OptiStar 42;[\d. :]+;[\d. :]+;1 hour, 2 minutes, 5 seconds;2.50 kg;;351 hours, 2 minutes, 5 seconds;1525.90 kg$", lines[1]);
        }

        [Fact]
        public void Cost_per_job_prices_the_powder_at_the_price_per_kg_from_the_settings()
        {
            using var env = new TestEnvironment();
            Pair(env);
            Settings(env, "12.5", "EUR", 0, 0, 0, 0);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, "LineManagementPowdercostPerJobPage");

            // 1523.4 kg × 12.5 = 19042.50, shown with the settings' currency instead of the
            // default.
            app.WaitFor(() => app.CurrentPage is LineManagementPowdercostPerJobPage page && ((LineManagementPowdercostPerJobViewModel)page.BindingContext).TotalCost == "19042.50 EUR");
        }

        [Fact]
        public void Maintenance_counters_show_the_remaining_time_red_when_due_reset_writes_the_unit_refresh_reloads()
        {
            // Elapsed on the unit (0706): sleeve 100 h, nozzle 50 h, electrode holder 200 h, hose 25 h.
            using var env = new TestEnvironment();
            Pair(env);
            // Maintenance intervals in hours: sleeve 120, nozzle 50, electrode holder 300, hose
            // 20.
            Settings(env, "10", "CHF", 120, 50, 300, 20);
            using var app = AppHost.Start();
            var (overview, _) = OpenOverview(app);

            OpenMenu(app, overview, "LineManagementMaintenanceCountersPage");
            app.WaitFor(() => app.CurrentPage is LineManagementMaintenanceCounterPage page && ((LineManagementMaintenanceCounterViewModel)page.BindingContext).PowderHoseValue != "-");
            var page = (LineManagementMaintenanceCounterPage)app.CurrentPage;
            var vm = (LineManagementMaintenanceCounterViewModel)page.BindingContext;
            (string, string, string, string) Values() => app.OnMain(() => (vm.InjectorInsertSleeveValue, vm.GunNozzleValue, vm.GunElectrodeHolderValue, vm.PowderHoseValue));
            // The TableView is the layout's second child. Each of its cells is a ViewCell whose
            // Grid holds the value Entry as its first child.
            Color[] Colors() => app.OnMain(() => ((TableView)((StackLayout)page.Content).Children[1]).Root
                .SelectMany(section => section).Select(cell => ((Entry)((Grid)((ViewCell)cell).View).Children[0]).BackgroundColor).ToArray());

            // Remaining = interval − elapsed: 120 − 100 = 20 h, 50 − 50 = 0, 300 − 200 = 100 h = 4
            // days, 4 hours, and 20 − 25 = −5 h.
            Assert.Equal(("20 hours", "- 0 milliseconds", "4 days, 4 hours", "- 5 hours"), Values());
            // Entries with nothing left, the zero and the negative value, turn red; the positive
            // ones keep the default colour.
            Assert.Equal(new[] { Color.Default, Color.Red, Color.Default, Color.Red }, Colors());

            app.OnMain(() => vm.ResetPowderHoseCommand.Execute(null));
            app.WaitForOutput("[toast] Timer of powder hose was reset.");
            // After the reset the hose shows its full 20 h interval, so its elapsed time is back
            // to zero.
            app.WaitFor(() => !vm.IsBusy && vm.PowderHoseValue == "20 hours");
            Assert.Equal(("20 hours", "- 0 milliseconds", "4 days, 4 hours", "20 hours"), Values());
            Assert.Equal(new[] { Color.Default, Color.Red, Color.Default, Color.Default }, Colors());

            // The sleeve's interval lowered to 90 h in the settings.
            Settings(env, "10", "CHF", 90, 50, 300, 20);
            // Refresh rereads the settings file that was rewritten while the page was open: 90 −
            // 100 = −10 h.
            app.OnMain(() => vm.RefreshCommand.Execute(null));
            app.WaitFor(() => !vm.IsBusy && vm.InjectorInsertSleeveValue == "- 10 hours");
            Assert.Equal(Color.Red, Colors()[0]);
        }
    }
}
