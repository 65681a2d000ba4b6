/*
 * Starts the app end to end and checks what happens at launch. Each test creates a
 * TestEnvironment, in two cases from the shipped units.json edited by string replacement, then
 * starts an AppHost and waits for MainActivity to show HomePage. It then checks registered
 * services, pages, Bluetooth state or the host's output log. Helpers read UI and storage through
 * app.OnMain so controls are touched on the main thread. Imports are driven by the start argument,
 * either a file path or a ready-made Intent, and their outcome is read from the [alert] lines in
 * the output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Android.Content;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BluetoothLE;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Droid;
using RalmeRia.Droid.Services;
using RalmeRia.Dtos;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    // Issue 4: the app starts on the Android stand-in, shows notices, imports firmware files.
    public class AppStartTests
    {
        /// <summary>
        /// These are the expected alert lines. Imported names the file, so the import tests must
        /// write a file of exactly that name.
        /// </summary>
        private const string Imported = "[alert] Success: The firmware file Pre-1.02.3.stm was imported.";
        private const string ImportFailed = "[alert] Loading failed: The firmware file could not be imported.";
        private static readonly byte[] Image = { 0x53, 0x54, 0x4d, 0x01 };

        /// <summary>
        /// The file is read again on each access, so each test edits its own copy; a Replace that
        /// finds no match leaves the JSON unchanged.
        /// </summary>
        private static string ShippedUnits => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json"));

        /// <summary>
        /// Both conditions are needed: the launch goes through SplashActivity first, and HomePage
        /// alone does not show that MainActivity has taken over.
        /// </summary>
        private static void WaitForHome(AppHost app) => app.WaitFor(() => app.CurrentActivity is MainActivity && app.CurrentPage is HomePage);

        /// <summary>
        /// Single() fails the test unless the home grid holds exactly one BleConnectivityLabel.
        /// </summary>
        private static bool BannerShown(AppHost app) =>
            app.OnMain(() => ((Grid)((HomePage)app.CurrentPage).Content).Children.OfType<BleConnectivityLabel>().Single().IsVisible);

        /// <summary>
        /// Reads back what an import stored, through the same storage service the app resolved from
        /// SimpleIoc.
        /// </summary>
        private static StmFile[] FirmwareFiles(AppHost app) =>
            app.OnMain(async () => (await SimpleIoc.Default.GetInstance<IStorageService>().ReadAllObjectsFromFolder<StmFile>("Folder_Firmware")).ToArray());

        [Fact]
        public void Start_registers_services_hands_over_to_MainActivity_and_shows_home_which_disconnects_all_units()
        {
            // Marks unit 042 as already connected, and the next assert confirms it. The later
            // check that nothing is connected therefore shows that reaching home disconnected it.
            using var env = new TestEnvironment(ShippedUnits.Replace("\"name\": \"Norvedex 042\",", "\"name\": \"Norvedex 042\", \"connected\": true,"));
            Assert.Single(CrossBleAdapter.Current.GetConnectedDevices().Wait());

            using var app = AppHost.Start();

            WaitForHome(app);
            Assert.Contains("[launcher] Intent { act=android.intent.action.MAIN cat=[android.intent.category.LAUNCHER] cmp=RalmeRia.Droid.SplashActivity }", app.Output);
            Assert.IsType<VersionService>(SimpleIoc.Default.GetInstance<IVersionService>());
            Assert.IsType<StayActiveService>(SimpleIoc.Default.GetInstance<IStayActiveService>());
            Assert.IsType<AndroidLogger>(SimpleIoc.Default.GetInstance<ILogger>());
            Assert.IsType<NativeFileService>(SimpleIoc.Default.GetInstance<INativeFileService>());
            var main = Assert.IsType<MainPage>(app.Application.MainPage);
            Assert.IsType<SideNavigationPage>(main.Master);
            app.WaitFor(() => !CrossBleAdapter.Current.GetConnectedDevices().Wait().Any());
            Assert.False(BannerShown(app));
        }

        [Fact]
        public void Home_shows_the_Bluetooth_banner_while_the_adapter_is_powered_off()
        {
            using var env = new TestEnvironment(ShippedUnits.Replace("\"status\": \"PoweredOn\"", "\"status\": \"PoweredOff\""));
            using var app = AppHost.Start();

            WaitForHome(app);
            Assert.True(BannerShown(app));
        }

        [Fact]
        public void Notices_from_any_view_model_are_shown_by_MainActivity_as_toast_or_dialog()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            WaitForHome(app);

            // A notice with two arguments is expected as a toast, and one with false as its third
            // argument as an OK dialog.
            Messenger.Default.Send(new UserNotifyMessage("Info", "Settings were saved."));
            app.WaitForOutput("[toast] Settings were saved.");
            Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to load glossary", false));
            app.WaitForOutput("[dialog] Warning: Failed to load glossary -> OK");
            var confirmed = false;
            // Dialogs are answered with OK, so the first callback must run and set confirmed.
            Messenger.Default.Send(new UserDialogMessage("Delete", "Delete the file?", () => confirmed = true, () => { }));
            app.WaitForOutput("[dialog] Delete: Delete the file? -> OK");
            app.WaitFor(() => confirmed);
        }

        [Fact]
        public void Opening_a_firmware_file_stores_it_with_prefix_and_version_and_alerts_success()
        {
            using var env = new TestEnvironment();
            // The name carries the parts checked below: the prefix before the dash and the version
            // between the dash and the extension.
            var path = Path.Combine(env.Folder, "Pre-1.02.3.stm");
            File.WriteAllBytes(path, Image);

            using var app = AppHost.Start(path);

            app.WaitForOutput(Imported);
            WaitForHome(app);
            var stored = Assert.Single(FirmwareFiles(app));
            Assert.Equal(("Pre-1.02.3.stm", "Pre", "1.02.3"), (stored.FileName, stored.Prefix, stored.FileVersion));
            Assert.Equal(Image, stored.FileContent);
        }

        [Fact]
        public void A_content_intent_takes_the_name_the_resolver_gives()
        {
            using var env = new TestEnvironment();
            var download = Path.Combine(env.Folder, "storage", "Download");
            Directory.CreateDirectory(download);
            File.WriteAllBytes(Path.Combine(download, "Pre-1.02.3.stm"), Image);
            // The file sits under storage/Download in the test folder, where this document URI
            // points; the stored name comes from resolving the URI.
            var uri = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/document/primary%3ADownload%2FPre-1.02.3.stm");

            using var app = AppHost.Start(new Intent(Intent.ActionView, uri).SetType("application/octet-stream"));

            app.WaitForOutput(Imported);
            WaitForHome(app);
            Assert.Equal("1.02.3", Assert.Single(FirmwareFiles(app)).FileVersion);
        }

        [Fact]
        public void A_name_without_dash_or_a_dot_dot_name_alerts_the_error_and_stores_nothing()
        {
            using var env = new TestEnvironment();
            // The name has no dash, so no prefix and version can be split off.
            var path = Path.Combine(env.Folder, "firmware.stm");
            File.WriteAllBytes(path, Image);

            using var app = AppHost.Start(path);
            app.WaitForOutput(ImportFailed);
            WaitForHome(app);

            // Another app may name the splash activity itself, with any name in the intent.
            var splash = typeof(MainActivity).Assembly.GetType("RalmeRia.Droid.SplashActivity");
            // The splash type is looked up by name on the app assembly, and the data URI's last
            // segment is "..".
            app.OnMain(() => app.CurrentActivity.StartActivity(new Intent(app.CurrentActivity, splash) { Action = Intent.ActionView }
                .SetDataAndType(Android.Net.Uri.Parse("file://" + env.Folder + "/.."), "application/octet-stream")));
            // Two failure alerts split the output into three pieces: one from the start with
            // firmware.stm and one from this intent.
            app.WaitFor(() => app.Output.Split(ImportFailed).Length == 3);

            Assert.DoesNotContain("[alert] Success", app.Output);
            Assert.Empty(FirmwareFiles(app));
        }
    }
}
