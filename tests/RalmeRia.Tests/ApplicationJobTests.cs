/*
 * Drives the Application screens end to end on the AppHost. Env writes paired-unit records,
 * StartAtHome waits for HomePage, OpenList opens the list of units and groups, Tap opens one row's
 * detail, and Row and Save edit a single command value. Every UI step runs through app.OnMain and
 * is followed by a WaitFor on a visible result, because navigation and Bluetooth work finish
 * later. Held and HeldValue check what reached a unit by talking to it through CrossBleAdapter
 * directly, not through the app's view models.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json.Linq;
using Plugin.BluetoothLE;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Pages.Application;
using RalmeRia.Pages.Settings;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.Application;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    /// <summary>
    /// Application: Home tile -> paired units and groups -> a unit's or group's command values, edited and saved.
    /// </summary>
    public class ApplicationJobTests
    {
        private const string Unit42 = "6c1e0f5a-0000-4000-8000-000000000001";
        private const string Unit107 = "6c1e0f5a-0000-4000-8000-000000000002";
        private const string Unit215 = "6c1e0f5a-0000-4000-8000-000000000003";
        private const string KvId = "2f6e3968-0201-4994-9098-6e9245699fb3";
        private const string PowderAmountId = "2f6e3968-0203-4994-9098-6e9245699fb3";
        private const string TotalAirId = "2f6e3968-0204-4994-9098-6e9245699fb3";

        // The shipped units: 042 and 107 bonded, 215 and 330 not; 107's kV (101 of 0..101) is the power boost.
        private static TestEnvironment Env(string unitsJson = null, params (string Id, int Group)[] paired)
        {
            var env = new TestEnvironment(unitsJson);
            // Records go in the app-data folder, one file per unit named by its id, with Group as
            // a number. The tests show 1 as Group A, 3 as Group C and 0 as no group row.
            var folder = Directory.CreateDirectory(Path.Combine(env.AppDataFolder, "Folder_PairedDevices")).FullName;
            foreach (var (id, group) in paired)
                File.WriteAllText(Path.Combine(folder, id), $$"""{"Name": "stored", "Id": "{{id}}", "Group": {{group}}}""");
            return env;
        }

        private static AppHost StartAtHome()
        {
            var app = AppHost.Start();
            app.WaitFor(() => app.CurrentPage is HomePage);
            return app;
        }

        private static ApplicationViewModel OpenList(AppHost app, int rows)
        {
            app.OnMain(() => ((HomeViewModel)app.CurrentPage.BindingContext).NavigateToApplicationCommand.Execute(null));
            // The expected row count is the readiness signal, so passing a wrong count leaves the
            // wait unsatisfied.
            app.WaitFor(() => app.CurrentPage is ApplicationPage page && page.ViewModel.Items.Count == rows);
            return ((ApplicationPage)app.CurrentPage).ViewModel;
        }

        private static ApplicationDetailViewModel Tap(AppHost app, ApplicationViewModel list, string text)
        {
            app.OnMain(() => list.ItemTapCommand.Execute(list.Items.Single(x => x.Text == text)));
            // Waits until the detail has loaded its values: not busy and holding at least one row.
            app.WaitFor(() => app.CurrentPage is ApplicationDetailPage page && !page.ViewModel.IsBusy && page.ViewModel.ApplicationDetailList.Count > 0);
            return ((ApplicationDetailPage)app.CurrentPage).ViewModel;
        }

        /// <summary>
        /// Single() requires exactly one row with that label, and the cast fails for a row of
        /// another type.
        /// </summary>
        private static CommandValueListItem Row(ApplicationDetailViewModel detail, string label) =>
            (CommandValueListItem)detail.ApplicationDetailList.Single(x => x.LabelText == label);

        private static void Save(AppHost app, ApplicationDetailListItemViewModel row, string value, string notice)
        {
            // Setting the value and saving run in one main-thread call, so the save sees the new
            // value; the caller then waits for the notice before reading the unit.
            app.OnMain(() =>
            {
                row.Value = value;
                row.SaveCommand.Execute(null);
            });
            app.WaitForOutput(notice);
        }

        // The bytes the stand-in unit holds for a command value (service 0200).
        private static byte[] Held(string unitId, string characteristicId)
        {
            // Finds the unit in a fresh scan by its UUID; the blocking First on each observable
            // keeps this helper synchronous.
            var device = CrossBleAdapter.Current.Scan().Select(x => x.Device).First(x => x.Uuid == Guid.Parse(unitId));
            var connected = device.Status == ConnectionStatus.Connected;
            // A connection is opened only when the unit has none and is closed again afterwards,
            // so a connection held by the app is left as it was.
            if (!connected)
            {
                device.Connect(new ConnectionConfig());
                device.WhenStatusChanged().First(x => x == ConnectionStatus.Connected);
            }
            // The value comes from the first matching characteristic across all discovered
            // services.
            var bytes = device.DiscoverServices().SelectMany(x => x.GetKnownCharacteristics(Guid.Parse(characteristicId))).First().Value;
            if (!connected)
                device.CancelConnection();
            return bytes;
        }

        /// <summary>
        /// The first four bytes hold the value as a float, matching the byte layout checked in the
        /// group test.
        /// </summary>
        private static float HeldValue(string unitId, string characteristicId) => BitConverter.ToSingle(Held(unitId, characteristicId), 0);

        [Fact]
        public void List_shows_each_paired_unit_once_and_one_row_per_group()
        {
            // 042 and 107 in group A, 215 stored but no longer bonded by the OS, 330 never paired.
            using var env = Env(null, (Unit42, 1), (Unit107, 1), (Unit215, 2));
            using var app = StartAtHome();

            // Three rows: one group row and one row per unit, with the group row first as asserted
            // below.
            var list = OpenList(app, 3);
            app.WaitForIdle();

            Assert.Equal(new[] { "Group A: 42, 107", "OptiStar 42: Group A", "OptiStar 107: Group A" },
                app.OnMain(() => list.Items.Select(x => $"{x.Text}: {x.DetailText}").ToArray()));
            // Even after the host is idle, the list still reports scanning.
            Assert.True(list.IsScanning);
        }

        [Fact]
        public void A_scan_error_alerts_and_goes_back()
        {
            // The adapter is powered off and lacks ControlAdapterState, and there are no units at
            // all.
            using var env = Env("""{"adapter": {"status": "PoweredOff", "features": "ViewPairedDevices"}, "services": [], "units": []}""");
            using var app = StartAtHome();

            app.OnMain(() => ((HomeViewModel)app.CurrentPage.BindingContext).NavigateToApplicationCommand.Execute(null));

            app.WaitForOutput("[alert] BLE Adapter state is not valid: PoweredOff");
            // The list page must also be popped, not only the alert shown.
            app.WaitFor(() => app.CurrentPage is HomePage && app.Output.Contains("[page] popped ApplicationPage"));
        }

        [Fact]
        public void Tapping_a_unit_or_a_group_opens_its_detail_titled_with_its_name()
        {
            using var env = Env(null, (Unit42, 1), (Unit107, 1));
            using var app = StartAtHome();
            var list = OpenList(app, 3);

            Assert.Equal("OptiStar 107", Tap(app, list, "OptiStar 107").Title);
            app.WaitForOutput("[page] appearing ApplicationDetailPage \"OptiStar 107\"");

            // Back on the list, it must again hold three rows before the group is tapped.
            app.OnMain(() => app.CurrentPage.Navigation.PopAsync());
            app.WaitFor(() => app.CurrentPage is ApplicationPage && list.Items.Count == 3);

            Assert.Equal("Group A", Tap(app, list, "Group A").Title);
            app.WaitForOutput("[page] appearing ApplicationDetailPage \"Group A\"");
        }

        [Fact]
        public void Rows_show_the_units_values_with_air_in_the_unit_chosen_in_settings()
        {
            // 042: powder amount 60 (0..100) not settable; total air 4.5 Nm³/h (0.5..8).
            var units = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json")));
            // Overrides only 042's powder amount bytes; its other values stay as shipped.
            units["units"].Single(x => (string)x["id"] == Unit42)["values"][PowderAmountId] = "00007042000000000000c84200";
            using var env = Env(units.ToString(), (Unit42, 0));
            using var app = StartAtHome();
            // Settings from the side menu: air in scfm, saved.
            var menu = (SideNavigationViewModel)((MasterDetailPage)app.Application.MainPage).Master.BindingContext;
            app.OnMain(() => menu.SettingsCommand.Execute(null));
            app.WaitFor(() => app.CurrentPage is SettingsPage);
            app.WaitForIdle();
            app.OnMain(() =>
            {
                var settings = ((SettingsPage)app.CurrentPage).Vm;
                settings.SelectedItemAir = "scfm";
                settings.SaveCommand.Execute(null);
            });
            app.WaitForOutput("[toast] Settings were saved.");
            app.OnMain(() => app.CurrentPage.Navigation.PopAsync());
            app.WaitFor(() => app.CurrentPage is HomePage);

            var detail = Tap(app, OpenList(app, 1), "OptiStar 42");

            // Powder amount has no row here, so a value that is not settable is left out of the
            // detail list.
            Assert.Equal(new[] { "Voltage 80 kV", "Current 50 µA", "Total air 2.6 scfm", "Electrode rinsing 0.1 scfm", "Fluidizing air 0.7 scfm" },
                app.OnMain(() => detail.ApplicationDetailList.Select(x => $"{x.LabelText} {x.Value} {x.UnitString}").ToArray()));
            var kv = Row(detail, "Voltage");
            Assert.Equal((80f, 0f, 100f, true), (kv.CommandValue.Value, kv.CommandValue.Min, kv.CommandValue.Max, kv.CommandValue.IsSettable));
            Assert.Equal("Enter a value from 0 to 100", kv.ErrorText);

            // The air range is checked in scfm too; a value saved in scfm is written in Nm³/h.
            var air = Row(detail, "Total air");
            // The expected figures fit one ratio of about 1.6993 Nm³/h per scfm: 0.5 / 1.6993 =
            // 0.2942, 8 / 1.6993 = 4.708, 4.5 / 1.6993 ≈ 2.6 and 2.9 × 1.6993 ≈ 4.928.
            Assert.Equal("Enter a value from 0.2942 to 4.708", air.ErrorText);
            // 4.8 lies above the 4.708 maximum.
            app.OnMain(() => air.Value = "4.8");
            Assert.True(air.IsInvalid);
            Save(app, air, "2.9", "[dialog] Info: Total air was updated for OptiStar:");
            // Compared to three decimal places, to allow for float rounding in the conversion.
            Assert.Equal(4.9278f, HeldValue(Unit42, TotalAirId), 3);
        }

        [Fact]
        public void An_entry_outside_min_max_marks_the_row_invalid_and_disables_save()
        {
            using var env = Env(null, (Unit42, 0));
            using var app = StartAtHome();
            var current = Row(Tap(app, OpenList(app, 1), "OptiStar 42"), "Current");

            // 101 is one above the current's maximum of 100.
            app.OnMain(() => current.Value = "101");
            Assert.True(current.IsInvalid);
            Assert.Equal("Enter a value from 5 to 100", current.ErrorText);
            Assert.False(current.SaveCommand.CanExecute(null));

            // Text that does not parse as a number is invalid too.
            app.OnMain(() => current.Value = "abc");
            Assert.True(current.IsInvalid);

            // The maximum itself is accepted, so the range is inclusive.
            app.OnMain(() => current.Value = "100");
            Assert.False(current.IsInvalid);
            Assert.True(current.SaveCommand.CanExecute(null));
        }

        [Fact]
        public void A_valid_entry_saved_is_written_to_each_unit_of_the_group_and_a_notice_tells()
        {
            using var env = Env(null, (Unit42, 3), (Unit107, 3));
            using var app = StartAtHome();
            var detail = Tap(app, OpenList(app, 3), "Group C");

            // The notice lists the unit numbers of the whole group after a line break.
            Save(app, Row(detail, "Powder amount"), "75", "[dialog] Info: Powder amount was updated for OptiStar:" + Environment.NewLine + "42,107");

            // The expected 13 bytes are value, minimum and maximum as floats, then a flag byte of
            // 1; both units must hold identical bytes.
            var written = BitConverter.GetBytes(75f).Concat(BitConverter.GetBytes(0f)).Concat(BitConverter.GetBytes(100f)).Concat(new byte[] { 1 });
            Assert.Equal(written, Held(Unit42, PowderAmountId));
            Assert.Equal(written, Held(Unit107, PowderAmountId));
        }

        [Fact]
        public void Power_boost_shows_110_for_the_units_101_and_hides_the_current_rows_save()
        {
            using var env = Env(null, (Unit107, 0));
            using var app = StartAtHome();
            var detail = Tap(app, OpenList(app, 1), "OptiStar 107");
            var voltage = (VoltageListItemViewModel)Row(detail, "Voltage");

            // The list's cells as the screen shows them: the µA row's Save button.
            var listView = (ListView)((ApplicationDetailPage)app.CurrentPage).Content;
            var currentSave = app.OnMain(() =>
            {
                // Cells are picked by their binding context, not their position, so the row order
                // does not matter.
                var cells = Enumerable.Range(0, detail.ApplicationDetailList.Count).Select(i => (ViewCell)listView.TemplatedItems[i]).ToList();
                var cell = cells.Single(x => x.BindingContext is ApplicationDetailElectricCurrentItemViewModel);
                return ((Grid)((ContentView)cell.View).Content).Children.OfType<Button>().Single();
            });

            Assert.True(voltage.SupportsPowerboost);
            Assert.Equal("110", voltage.Value);
            Assert.True(detail.DisplayPowerboost);
            Assert.False(currentSave.IsVisible);

            // 110 saved is written as the device's 101; another value shows the µA Save again.
            Save(app, voltage, "110", "[dialog] Info: Voltage was updated for OptiStar:");
            Assert.Equal(101f, HeldValue(Unit107, KvId));
            app.OnMain(() => voltage.Value = "90");
            Assert.False(detail.DisplayPowerboost);
            Assert.True(currentSave.IsVisible);
        }

        [Fact]
        public void Leaving_the_detail_page_disconnects_the_units()
        {
            using var env = Env(null, (Unit42, 0));
            using var app = StartAtHome();
            var list = OpenList(app, 1);
            Tap(app, list, "OptiStar 42");
            // Opening the detail connects 042, the one paired unit.
            Assert.Single(CrossBleAdapter.Current.GetConnectedDevices().Wait());

            app.OnMain(() => app.CurrentPage.Navigation.PopAsync());

            app.WaitFor(() => app.CurrentPage is ApplicationPage && list.Items.Count == 1);
            // The pop alone must end the connection; the list page is waited for first.
            Assert.Empty(CrossBleAdapter.Current.GetConnectedDevices().Wait());
        }
    }
}
