/*
 * Shows productivity charts for one connected Bluetooth LE device, replacing the page content with
 * a freshly built chart each time. The constructor adds four toolbar items, one per period, and
 * each reads that period's characteristic from the device through ChartHelper and builds a chart.
 * OnAppearing does the same for the hourly data, so the page opens on it. The view model comes
 * from the app-wide locator, and its message registration is paired between OnAppearing and
 * OnDisappearing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalmeRia.ViewModels.LineManagement;
using RalmeRia.Helpers;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Dtos;

namespace RalmeRia.Pages.LineManagement
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementProductivityChartPage : ContentPage
    {
        private readonly IBleGattDevice _gattDevice;

        public LineManagementProductivityChartPage (IBleGattDevice gattDevice)
		{
			InitializeComponent ();
            BindingContext = Vm;

            // A null device fails here, before any toolbar item captures it in its handler.
            _gattDevice = gattDevice ?? throw new ArgumentNullException(nameof(gattDevice));

            // On iOS the title is left empty; on other platforms it joins the device name with the
            // productivity label.
            Vm.Title = Device.RuntimePlatform == Device.iOS ?
                       string.Empty :
                       $"{gattDevice.Name} - {Properties.AppResourceStrings.Productivity}";

            var toolbarItemHourly = CreateToolbarItem(Properties.AppResourceStrings.Hourly, AppConstants.ProductivityDataHourly, Properties.AppResourceStrings.Hours, 0);
            var toolbarItemDaily = CreateToolbarItem(Properties.AppResourceStrings.Daily, AppConstants.ProductivityDataDaily, Properties.AppResourceStrings.Days, 1);
            var toolbarItemMonthly = CreateToolbarItem(Properties.AppResourceStrings.Monthly, AppConstants.ProductivityDataMonthly, Properties.AppResourceStrings.Months, 2);
            var toolbarItemAnnual = CreateToolbarItem(Properties.AppResourceStrings.Annual, AppConstants.ProductivityDataAnnual, Properties.AppResourceStrings.Years, 3);

            ToolbarItems.Add(toolbarItemHourly);
            ToolbarItems.Add(toolbarItemDaily);
            ToolbarItems.Add(toolbarItemMonthly);
            ToolbarItems.Add(toolbarItemAnnual);
        }

        /// <summary>
        /// The title is reused as the chart title, characteristicId selects which data is read from
        /// the device, and prio becomes the item's priority (0 to 3 in the order added).
        /// </summary>
        private ToolbarItem CreateToolbarItem(string title, string characteristicId, string xAxisText, int prio)
        {
            return new ToolbarItem(title, string.Empty, async () =>
            {
                var chartData = await ChartHelper.GetProductivityChartData(characteristicId, _gattDevice);
                var chart = ChartHelper.CreateChart(title, xAxisText, Properties.AppResourceStrings.Productivity_In_Percent, Color.FromHex("333333"), Color.White, chartData, double.MinValue, true);

                Content = chart;
            }, ToolbarItemOrder.Primary, prio)
            {
                // The order passed to the constructor is overridden here: Primary on iOS and
                // Secondary on other platforms.
                Order = Device.RuntimePlatform == Device.iOS ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary
            };
        }

        /// <summary>
        /// Every access goes through the locator, so all instances of this page share one view
        /// model.
        /// </summary>
        private static LineManagementProductivityChartViewModel Vm => App.Locator.LineManagementProductivityChart;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Vm.RegisterMessages();

            var yAxisText = Properties.AppResourceStrings.Productivity_In_Percent;
            var chartData = await ChartHelper.GetProductivityChartData(AppConstants.ProductivityDataHourly, _gattDevice);
            var chart = ChartHelper.CreateChart(Properties.AppResourceStrings.Hourly, Properties.AppResourceStrings.Hours, yAxisText, Color.FromHex("333333"), Color.White, chartData, double.MinValue, true);

            Content = chart;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Vm.UnregisterMessages();
        }
    }
}
