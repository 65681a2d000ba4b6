/*
 * Shows powder-flow charts read from a connected BLE GATT device. Each time the page appears it
 * registers the view model's messages, reads hourly data from the device and replaces the page
 * content with a chart. Four toolbar items repeat the same read-and-draw steps for hourly, daily,
 * monthly or annual data. The view model comes from the app's static locator, so every instance of
 * this page uses the same one.
 */
using System;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Helpers;
using RalmeRia.Properties;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;

namespace RalmeRia.Pages.LineManagement
{
    public partial class LineManagementPowderChartPage
    {
        private readonly IBleGattDevice _gattDevice;

        public LineManagementPowderChartPage(IBleGattDevice gattDevice)
        {
            InitializeComponent();
            BindingContext = Vm;
            _gattDevice = gattDevice ?? throw new ArgumentNullException(nameof(gattDevice));
            // On iOS the title is left empty; on other platforms it is the device name followed by
            // the powder-flow label.
            Vm.Title = (Device.RuntimePlatform == Device.iOS)
                ? string.Empty
                : $"{gattDevice.Name} - {AppResourceStrings.Powderflow}";

            var hourlyToolbarItem = CreateToolbarItem(AppResourceStrings.Hourly, AppConstants.ProductivityDataHourly, AppResourceStrings.Hours, 0);
            var dailyToolbarItem = CreateToolbarItem(AppResourceStrings.Daily, AppConstants.ProductivityDataDaily, AppResourceStrings.Days, 1);
            var monthlyToolbarItem = CreateToolbarItem(AppResourceStrings.Monthly, AppConstants.ProductivityDataMonthly, AppResourceStrings.Months, 2);
            var yearlyToolbarItem = CreateToolbarItem(AppResourceStrings.Annual, AppConstants.ProductivityDataAnnual, AppResourceStrings.Years, 3);

            ToolbarItems.Add(hourlyToolbarItem);
            ToolbarItems.Add(dailyToolbarItem);
            ToolbarItems.Add(monthlyToolbarItem);
            ToolbarItems.Add(yearlyToolbarItem);
        }

        /// <summary>
        /// Each tap reads the given characteristic again and replaces Content, so the previous
        /// chart is discarded; prio becomes the item's toolbar priority (0 to 3 here).
        /// </summary>
        private ToolbarItem CreateToolbarItem(string title, string characteristicId, string xAxisText, int prio)
        {
            return new ToolbarItem(title, string.Empty, async () =>
                {
                    var chartData = await ChartHelper.GetPowderChartData(characteristicId, _gattDevice);
                    var chart = ChartHelper.CreateChart(title, xAxisText, ChartHelper.GetYAxisText(),
                        Color.FromHex("333333"), Color.White, chartData, double.MinValue, true);
                    Content = chart;
                }, ToolbarItemOrder.Primary, prio)
            {
                // This setting replaces the order passed to the constructor: the item stays in the
                // primary bar on iOS and moves to the secondary menu elsewhere.
                Order = (Device.RuntimePlatform == Device.iOS) ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary
            };
        }

        private static LineManagementPowderChartViewModel Vm => App.Locator.LineManagementPowderChart;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Vm.RegisterMessages();

            // Runs on every appearance, so coming back to the page always shows the hourly chart,
            // whichever period was chosen before.
            var chartData = await ChartHelper.GetPowderChartData(AppConstants.ProductivityDataHourly, _gattDevice);
            var chart = ChartHelper.CreateChart(AppResourceStrings.Hourly, AppResourceStrings.Hours, ChartHelper.GetYAxisText(),
                Color.FromHex("333333"), Color.White, chartData, double.MinValue, true);
            Content = chart;
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await Vm.OnDisappearingAsync();
        }
    }
}
