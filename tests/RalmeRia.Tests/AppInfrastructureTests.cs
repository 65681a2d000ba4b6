/*
 * Checks navigation by page key, the two power boost converters and UnitHelper's readable texts.
 * The navigation tests create a TestEnvironment, start the app and wait for HomePage before
 * resolving INavigationService; the using declarations dispose them in reverse, app first.
 * Navigation runs through app.OnMain, and each check waits with app.WaitFor for the expected page
 * before reading it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Globalization;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Plugin.BluetoothLE;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Ble.WrapperClasses;
using RalmeRia.Common;
using RalmeRia.Helpers;
using RalmeRia.Helpers.ValueConverters;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Pages.Setup;
using RalmeRia.Services.Interfaces;
using RalmeRia.ViewModels.Setup;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    // Issue 3: the app's own infrastructure that the jobs rest on.
    public class AppInfrastructureTests
    {
        /// <summary>
        /// Wraps the first two scan results as BleGattDevices of the given group, with storage and
        /// logger from SimpleIoc.Default; Wait blocks until Take(2) completes, and ToArray gives
        /// both as one array. The test calls it only after starting the app.
        /// </summary>
        private static IBleGattDevice[] Units(DeviceGroup group) =>
            CrossBleAdapter.Current.Scan().Take(2).Select(r => (IBleGattDevice)new BleGattDevice(r.Device,
                SimpleIoc.Default.GetInstance<IStorageService>(), SimpleIoc.Default.GetInstance<ILogger>(), group, true)).ToArray().Wait();

        [Fact]
        public void Navigation_builds_a_page_for_a_device_and_for_a_device_array()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            app.WaitFor(() => app.CurrentPage is HomePage);
            var navigation = SimpleIoc.Default.GetInstance<INavigationService>();
            var units = Units(DeviceGroup.B);

            app.OnMain(() => navigation.NavigateTo("LineManagementMultiNavigationOverviewPage", units));
            app.WaitFor(() => app.CurrentPage is LineManagementMultiNavigationOverviewPage);
            Assert.Equal("Group B", app.OnMain(() => app.CurrentPage.Title));

            app.OnMain(() => navigation.NavigateTo("SetupOverviewPage", units[0]));
            // Waiting also for IsBusy to be false means the title is read only once the view model
            // is no longer busy.
            app.WaitFor(() => app.CurrentPage is SetupOverviewPage page && !((SetupOverviewViewModel)page.BindingContext).IsBusy);
            Assert.Equal("OptiStar 42", app.OnMain(() => app.CurrentPage.Title));
        }

        [Fact]
        public void Navigation_refuses_an_unknown_key()
        {
            using var env = new TestEnvironment();
            using var app = AppHost.Start();
            app.WaitFor(() => app.CurrentPage is HomePage);
            var navigation = SimpleIoc.Default.GetInstance<INavigationService>();

            // Passes only if OnMain hands the exception thrown on the main thread back to this
            // thread.
            Assert.Throws<ArgumentException>(() => app.OnMain(() => navigation.NavigateTo("NoSuchPage")));
        }

        [Theory]
        [InlineData("110", true)]
        [InlineData("101", true)]
        [InlineData("100", false)]
        [InlineData("", false)]
        public void Power_boost_converters_mark_the_boost_value_as_the_unit_holds_it_or_as_it_is_shown(string kv, bool boost)
        {
            // Each row feeds the same text to both converters, the second getting it as the new
            // text of a change from "90", so both must agree.
            Assert.Equal(boost, new PowerboostValueConverter().Convert(kv, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(boost, new PowerboostValueToBoolConverter().Convert(new TextChangedEventArgs("90", kv), typeof(object), null, null));
        }

        [Fact]
        public void Unit_texts_are_readable_and_hold_no_csv_separator()
        {
            var texts = new[]
            {
                UnitHelper.SecondsToReadableTimeString(7503), UnitHelper.SecondsToReadableTimeString(90000),
                UnitHelper.GramToReadableString(999), UnitHelper.GramToReadableString(1500),
                UnitHelper.NumberToReadableCurrencyString(12.5m, "CHF"),
            };

            // 7503 s is 7200 + 300 + 3, so 2 hours, 5 minutes, 3 seconds; 90000 s is exactly 25
            // hours; 999 g stays in grams while 1500 g becomes 1.50 kg. The next assert keeps
            // these texts usable in semicolon-separated CSV.
            Assert.Equal(new[] { "2 hours, 5 minutes, 3 seconds", "25 hours", "999 g", "1.50 kg", "12.50 CHF" }, texts);
            Assert.DoesNotContain(texts, t => t.Contains(';'));
        }
    }
}
