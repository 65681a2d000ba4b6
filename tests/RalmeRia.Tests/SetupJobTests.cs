using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Plugin.BluetoothLE;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Pages.Setup;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.Ble;
using RalmeRia.ViewModels.Setup;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    public class SetupJobTests
    {
        // Opens Setup from the home page's tile and waits until the scan listed the four units.
        private static SetupViewModel OpenSetup(AppHost app)
        {
            app.WaitFor(() => app.CurrentPage is HomePage);
            app.OnMain(() => ((HomeViewModel)app.CurrentPage.BindingContext).NavigateToSetupCommand.Execute(null));
            app.WaitFor(() => app.CurrentPage is SetupPage);
            var vm = app.OnMain(() => (SetupViewModel)app.CurrentPage.BindingContext);
            // Four is the number of units the shipped units file is expected to list; a test that
            // passes its own units file with a different count would wait here on that total.
            app.WaitFor(() => vm.OptiStars.Sum(g => g.Count) == 4);
            return vm;
        }

        /// <summary>
        /// Flattens the grouped list into one array per group: the group name first, then its
        /// device names in list order.
        /// </summary>
        private static string[][] Groups(AppHost app, SetupViewModel vm) => app.OnMain(() =>
            vm.OptiStars.Select(g => new[] { g.GroupName }.Concat(g.Select(d => d.Name)).ToArray()).ToArray());

        /// <summary>
        /// Uses Single, so it throws if no row or more than one row carries the name.
        /// </summary>
        private static BleDeviceViewModel Unit(AppHost app, SetupViewModel vm, string name) =>
            app.OnMain(() => vm.OptiStars.SelectMany(g => g).Single(d => d.Name == name));

        private static void Tap(AppHost app, SetupViewModel vm, string name)
        {
            var unit = Unit(app, vm, name);
            app.OnMain(() => vm.SelectDeviceCommand.Execute(unit));
        }

        [Fact]
        public void Tapping_an_unpaired_unit_pairs_it_and_it_stays_paired_after_a_restart()
        {
            using var env = new TestEnvironment();
            using (var app = AppHost.Start())
            {
                var vm = OpenSetup(app);
                // The expected order is textual, so "OptiStar 42" comes after "OptiStar 330".
                Assert.Equal(new[] { new[] { "Unpaired", "OptiStar 107", "OptiStar 215", "OptiStar 330", "OptiStar 42" } }, Groups(app, vm));

                Tap(app, vm, "OptiStar 215");

                // A second group appears once the tapped unit has moved out of "Unpaired" into its
                // own paired group.
                app.WaitFor(() => vm.OptiStars.Count == 2);
                Assert.Equal(new[] { new[] { "Unpaired", "OptiStar 107", "OptiStar 330", "OptiStar 42" }, new[] { "Paired - Group None", "OptiStar 215" } },
                    Groups(app, vm));
            }

            // The same `TestEnvironment`, and so the same app data folder, spans both starts, so
            // the pairing seen here must have been stored by the first run.
            using (var app = AppHost.Start())
            {
                var vm = OpenSetup(app);
                Assert.Equal(new[] { new[] { "Unpaired", "OptiStar 107", "OptiStar 330", "OptiStar 42" }, new[] { "Paired - Group None", "OptiStar 215" } },
                    Groups(app, vm));
            }
        }

        [Fact]
        public void A_refused_pairing_shows_the_pairing_error_and_leaves_the_unit_unpaired()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            var vm = OpenSetup(app);

            Tap(app, vm, "OptiStar 330");

            // The test expects this unit's pairing to be refused; it then checks that all four
            // units are back under "Unpaired".
            app.WaitForOutput("[alert] Pairing failed: There was an error pairing with the device.");
            app.WaitFor(() => vm.OptiStars.Sum(g => g.Count) == 4);
            Assert.Equal(new[] { new[] { "Unpaired", "OptiStar 107", "OptiStar 215", "OptiStar 330", "OptiStar 42" } }, Groups(app, vm));
        }

        [Fact]
        public void The_context_action_of_a_paired_row_sets_its_group_and_stores_it()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            var vm = OpenSetup(app);
            Tap(app, vm, "OptiStar 42");
            app.WaitFor(() => vm.OptiStars.Count == 2);
            var unit = Unit(app, vm, "OptiStar 42");
            Assert.Equal("Long press - Group", unit.Description);

            // The long press shows the paired row's context actions; "Group C" is chosen.
            app.OnMain(() =>
            {
                // The test cannot long-press a row, so it builds the row's cell from the list's
                // `DataTemplateSelector` itself. Binding the cell to the unit gives its context
                // actions the right target.
                var list = ((StackLayout)((ContentPage)app.CurrentPage).Content).Children.OfType<ListView>().Single();
                var cell = (Cell)((DataTemplateSelector)list.ItemTemplate).SelectTemplate(unit, list).CreateContent();
                cell.BindingContext = unit;
                ((IMenuItemController)cell.ContextActions.Single(m => m.Text == "Group C")).Activate();
            });

            app.WaitFor(() => vm.OptiStars.Any(g => g.GroupName == "Paired - Group C"));
            Assert.Equal("Group C", unit.Description);
            // Refreshing re-reads the units, so finding "Group C" again afterwards shows the group
            // was stored and not only set on the row.
            app.OnMain(() => vm.RefreshCommand.Execute(null));
            app.WaitFor(() => vm.OptiStars.Sum(g => g.Count) == 4);
            Assert.Equal(new[] { new[] { "Unpaired", "OptiStar 107", "OptiStar 215", "OptiStar 330" }, new[] { "Paired - Group C", "OptiStar 42" } },
                Groups(app, vm));
        }

        // Pairs the unit from the Setup list and opens its overview.
        private static SetupOverviewViewModel OpenOverview(AppHost app, string name)
        {
            var vm = OpenSetup(app);
            Tap(app, vm, name);
            // The first tap pairs the unit and the second tap, once `HasLocalPairingData` is true,
            // opens its overview.
            app.WaitFor(() => vm.OptiStars.SelectMany(g => g).Any(d => d.Name == name && d.HasLocalPairingData));
            Tap(app, vm, name);
            app.WaitFor(() => app.CurrentPage is SetupOverviewPage);
            var overview = app.OnMain(() => (SetupOverviewViewModel)app.CurrentPage.BindingContext);
            // "-" is the revision shown before the values are read from the unit, so this waits
            // until the read has finished.
            app.WaitFor(() => !overview.IsBusy && overview.SoftwareRevision != "-");
            return overview;
        }

        [Fact]
        public void A_paired_unit_opens_its_overview_with_firmware_version_and_help_code_and_leads_to_the_firmware_page()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            var overview = OpenOverview(app, "OptiStar 215");

            Assert.Equal(("OptiStar 215", "1.02.1", "23"), (app.CurrentPage.Title, overview.SoftwareRevision, overview.CurrentAlarmNumber));

            app.OnMain(() => overview.NavigationItemTapCommand.Execute(overview.NavigationItems.Single()));
            app.WaitFor(() => app.CurrentPage is SetupFirmwarePage);
            Assert.Equal("Firmware update", app.CurrentPage.Title);
        }

        [Fact]
        public void Send_diagnostic_data_composes_an_email_with_the_values_read_from_the_unit()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            var overview = OpenOverview(app, "OptiStar 215");

            app.OnMain(() => overview.SendDiagnosticDataCommand.Execute(null));

            // Waits for the last value checked below; `IndexOf` returns -1 if "[email]" never
            // appeared, and `Substring` then throws.
            app.WaitForOutput("C9:");
            var mail = app.Output.Substring(app.Output.IndexOf("[email]"));
            Assert.Contains("OS-215", mail);
            Assert.Contains("HW 2.1", mail);
            Assert.Contains("1.02.1", mail);
            Assert.Contains("Operating time: 1800000", mail);
            Assert.Contains("Trigger time: 540000", mail);
            Assert.Contains("code 23", mail);
            Assert.Contains("P11: 4 ", mail);
            Assert.Contains("C9: 150 ", mail);
        }

        // Opens the .stm file as a file manager would (the app imports it) and leaves the app.
        private static void Import(TestEnvironment env, string fileName, int length)
        {
            var path = Path.Combine(env.Folder, fileName);
            // The bytes count up and wrap at 256, so a 1000-byte file holds 0 to 255 three times
            // followed by 0 to 231.
            File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte)i).ToArray());
            using var app = AppHost.Start(path);
            app.WaitForOutput("[alert] Success:");
        }

        private static SetupFirmwareViewModel OpenFirmware(AppHost app)
        {
            var overview = OpenOverview(app, "OptiStar 42");
            app.OnMain(() => overview.NavigationItemTapCommand.Execute(overview.NavigationItems.Single()));
            app.WaitFor(() => app.CurrentPage is SetupFirmwarePage);
            var vm = app.OnMain(() => (SetupFirmwareViewModel)app.CurrentPage.BindingContext);
            app.WaitFor(() => !vm.IsBusy);
            return vm;
        }

        // The last answer of the unit's firmware service on f001.
        private static byte[] LastFirmwareAnswer() =>
            CrossBleAdapter.Current.GetConnectedDevices().Wait().Single().DiscoverServices()
                .Where(s => s.Uuid == Guid.Parse("2f6e3968-f000-4994-9098-6e9245699fb3"))
                .SelectMany(s => s.GetKnownCharacteristics(Guid.Parse("2f6e3968-f001-4994-9098-6e9245699fb3"))).Wait().Value;

        /// <summary>
        /// Each update outcome is expected to print exactly two window lines: the flag set while
        /// updating, then cleared once.
        /// </summary>
        private static readonly string[] ScreenKeptOnThenReleased = { "[window] flags=KeepScreenOn", "[window] flags=None" };

        /// <summary>
        /// Trim drops a trailing "\r" so the "[window]" lines compare exactly.
        /// </summary>
        private static string[] WindowFlags(AppHost app) => app.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[window]")).ToArray();

        [Fact]
        public void The_firmware_page_lists_the_imported_files_and_delete_removes_one()
        {
            using var env = new TestEnvironment();
            Import(env, "Pre-1.02.3.stm", 100);
            Import(env, "Main-2.0.1.stm", 100);
            using var app = AppHost.Start();
            var vm = OpenFirmware(app);

            var files = app.OnMain(() => vm.FirmwareFiles.ToList());
            // Main comes first even though Pre was imported first; the file name "Pre-1.02.3.stm"
            // is shown as "Pre - v.1.02.3".
            Assert.Equal(new[] { "Main - v.2.0.1", "Pre - v.1.02.3" }, files.Select(f => f.DisplayName));
            // `DateAdded` must be two-digit day, month and year fields separated by dots, then a
            // time with seconds.
            Assert.All(files, f => Assert.Matches(@"^\d\d\.\d\d\.\d\d \d\d:\d\d:\d\d$", f.DateAdded));

            app.OnMain(() => vm.DeleteFirmwareCommand.Execute(files[1]));
            app.WaitFor(() => vm.FirmwareFiles.Count == 1);
            // Refreshing after the delete checks that the file is gone from storage, not only from
            // the list.
            app.OnMain(() => vm.RefreshCommand.Execute(null));
            app.WaitFor(() => !vm.IsBusy);
            Assert.Equal(new[] { "Main - v.2.0.1" }, app.OnMain(() => vm.FirmwareFiles.Select(f => f.DisplayName).ToList()));
        }

        [Fact]
        public void Choosing_a_file_updates_the_unit_with_progress_and_keeps_the_screen_on_while_it_runs()
        {
            using var env = new TestEnvironment();
            Import(env, "Pre-1.02.3.stm", 1000);
            using var app = AppHost.Start();
            var vm = OpenFirmware(app);
            var shown = new List<(double, string)>();
            // The handler locks `shown` because it may run on a different thread from the test
            // while the update reports progress.
            vm.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(vm.ProgressText))
                    lock (shown) shown.Add((vm.Progress, vm.ProgressText));
            };

            app.OnMain(() => vm.FirmwareSelectedCommand.Execute(vm.FirmwareFiles.Single()));

            app.WaitForOutput("[toast] Firmware update finished");
            Assert.False(vm.IsUpdating);
            lock (shown)
            {
                // `Progress` is the fraction of bytes sent: 20 of 1000 gives 0.02 and 500 of 1000
                // gives 0.5.
                Assert.Contains((0.02, "Sending firmware: 20 of 1000 bytes"), shown);
                Assert.Contains((0.5, "Sending firmware: 500 of 1000 bytes"), shown);
                // The last four texts must be the final transfer step followed by the three steps
                // after it, in this order.
                Assert.Equal(new[] { "Sending firmware: 1000 of 1000 bytes", "Validating firmware header", "Validating firmware data", "Rebooting OptiStar" },
                    shown.Skip(shown.Count - 4).Select(p => p.Item2));
            }
            Assert.Equal(new byte[] { 4, 0, 0, 0, 0 }, LastFirmwareAnswer());
            Assert.Equal(ScreenKeptOnThenReleased, WindowFlags(app));
        }

        [Fact]
        public void Cancel_stops_the_update_before_the_unit_is_told_to_reboot()
        {
            using var env = new TestEnvironment();
            // A file of a million bytes keeps the transfer running long enough to cancel it after
            // progress has started.
            Import(env, "Pre-1.02.3.stm", 1000000);
            using var app = AppHost.Start();
            var vm = OpenFirmware(app);
            app.OnMain(() => vm.FirmwareSelectedCommand.Execute(vm.FirmwareFiles.Single()));
            app.WaitFor(() => vm.Progress > 0);

            app.OnMain(() => vm.CancelCommand.Execute(null));

            app.WaitForOutput("[toast] Firmware update cancelled");
            app.WaitForIdle();
            Assert.False(vm.IsUpdating);
            Assert.True(vm.Progress < 1);
            // The unit's last answer must differ from the one a finished update leaves, shown as
            // {4, 0, 0, 0, 0} in the previous test.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0 }, LastFirmwareAnswer());
            Assert.Equal(ScreenKeptOnThenReleased, WindowFlags(app));
        }

        [Fact]
        public void A_non_zero_answer_of_the_unit_ends_the_update_with_the_text_for_its_code()
        {
            // Adds a `firmwareResponses` entry to the unit entry whose text matches; if the text
            // is not found, `Replace` returns the file unchanged and the test would not see the
            // error.
            var units = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json"))
                .Replace("\"name\": \"Norvedex 042\",", "\"name\": \"Norvedex 042\", \"firmwareResponses\": {\"2\": -5},");
            using var env = new TestEnvironment(units);
            Import(env, "Pre-1.02.3.stm", 100);
            using var app = AppHost.Start();
            var vm = OpenFirmware(app);

            app.OnMain(() => vm.FirmwareSelectedCommand.Execute(vm.FirmwareFiles.Single()));

            app.WaitForOutput("[alert] Firmware update failed: Firmware update failed: the firmware image is not valid.");
            Assert.False(vm.IsUpdating);
            // The first byte is the key 2 from `firmwareResponses`, followed by -5 as a four-byte
            // little-endian two's-complement integer.
            Assert.Equal(new byte[] { 2, 0xfb, 0xff, 0xff, 0xff }, LastFirmwareAnswer());
            Assert.Equal(ScreenKeptOnThenReleased, WindowFlags(app));
        }
    }
}
