/*
 * Builds Syncfusion column charts from productivity records and turns those records into chart
 * points. GetPowderChartData and GetProductivityChartData fetch the records through the line
 * management page service resolved from the container. Each record becomes one ChartDataModel
 * whose X value is its 1-based position. CreateChart binds a ChartDataViewModel's Collection to a
 * single ColumnSeries with a category x axis and a numeric y axis. GetPowderChartData also sets
 * the static unit flag that GetYAxisText reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Dtos;
using RalmeRia.Properties;
using RalmeRia.Services;
using GalaSoft.MvvmLight.Ioc;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace RalmeRia.Helpers
{
    public static class ChartHelper
    {
        /// <summary>
        /// Used as the label font size on both axes.
        /// </summary>
        private const int FontSizeSmall = 10;

        /// <summary>
        /// The default minimumHeight of double.MinValue means no minimum height is set.
        /// </summary>
        public static SfChart CreateChart(string chartTitle, string xAxisText, string yAxisText, Color backgroundColor, Color fontColor, ChartDataViewModel chartDataViewModel, double minimumHeight = double.MinValue, bool animated = true)
        {
            // The title gets the same background as the chart, and its border is hidden by a zero
            // width and a transparent color.
            var sfChart = new SfChart
            {
                Title =
                {
                    Text = chartTitle,
                    TextColor = fontColor,
                    BackgroundColor = backgroundColor,
                    BorderWidth = 0,
                    BorderColor = Color.Transparent
                },
                BackgroundColor = backgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            if (minimumHeight > double.MinValue)
            {
                sfChart.MinimumHeightRequest = minimumHeight;
            }
            // Sets a fixed minimum width for Android layout.
            sfChart.MinimumWidthRequest = 210; // Was necessary for Android

            //Primary axis with label style properties.
            var primaryCategoryAxis = new CategoryAxis()
            {
                LabelRotationAngle = -45,
                LabelStyle = new ChartAxisLabelStyle()
                {
                    TextColor = fontColor,
                    FontSize = FontSizeSmall
                },
                Title = new ChartAxisTitle()
                {
                    TextColor = fontColor,
                    Text = xAxisText
                }
            };
            // A category axis gives each slot number its own labelled column instead of a
            // continuous numeric scale.
            sfChart.PrimaryAxis = primaryCategoryAxis;

            //Secondary axis with label style properties.
            var secondaryNumericValueAxis = new NumericalAxis()
            {
                LabelStyle = new ChartAxisLabelStyle()
                {
                    TextColor = fontColor,
                    FontSize = FontSizeSmall
                },
                Title = new ChartAxisTitle()
                {
                    TextColor = fontColor,
                    Text = yAxisText
                }
            };
            // The series below binds by the property names "XValue" and "YValue", so these strings
            // must match ChartDataModel's properties.
            sfChart.SecondaryAxis = secondaryNumericValueAxis;


            //Defining the series for charts.
            sfChart.Series.Add(new ColumnSeries()
            {
                ItemsSource = chartDataViewModel.Collection,
                XBindingPath = "XValue",
                YBindingPath = "YValue",
                EnableAnimation = animated,
            });

            return sfChart;
        }

        public static async Task<ChartDataViewModel> GetPowderChartData(string characteristicId, IBleGattDevice gattDevice)
        {
            var chartData = new ChartDataViewModel();
            // Each call fetches the records again; nothing is cached between the powder and
            // productivity charts. An empty list makes Any false, so DisplayInKg becomes false and
            // the chart has no columns.
            var prodData = await GetProdData(characteristicId, gattDevice);

            // If any slot exceeds 1000 g, all slots are shown in kilograms, so one chart never
            // mixes units. Example: 1523 g is shown as 1.52.
            DisplayInKg = prodData.Any(x => x.AccPowderAmount > 1000);

            // X values run from 1, so slot n sits at the nth list position.
            for (var i = 0; i < prodData.Count; i++)
            {
                var productivityDataModel = prodData[i];
                // The 1000f divisor makes this a floating-point division, so fractions survive
                // before rounding to two places. In gram mode AccPowderAmount is passed through
                // unchanged.
                chartData.Collection.Add(new ChartDataModel((i + 1),DisplayInKg ? Math.Round((double)(productivityDataModel.AccPowderAmount / 1000f), 2) : productivityDataModel.AccPowderAmount));
            }

            return chartData;
        }

        /// <summary>
        /// Shared static state: GetYAxisText reflects whichever powder chart was built last, so
        /// build that chart first.
        /// </summary>
        private static bool DisplayInKg { get; set; }

        public static async Task<ChartDataViewModel> GetProductivityChartData(string characteristicId, IBleGattDevice gattDevice)
        {
            var chartData = new ChartDataViewModel();
            var prodData = await GetProdData(characteristicId, gattDevice);

            for (var i = 0; i < prodData.Count; i++)
            {
                var productivityDataModel = prodData[i];
                // DutyCycle is plotted unscaled, and this method never touches DisplayInKg, so it
                // keeps the value from the last powder chart.
                chartData.Collection.Add(new ChartDataModel(i + 1, productivityDataModel.DutyCycle));
            }

            return chartData;
        }

        private static async Task<List<ProductivityDataStruct>> GetProdData(string characteristicId, IBleGattDevice gattDevice)
        {
            // The service is resolved from the container on every call rather than being held in a
            // field.
            return await SimpleIoc.Default.GetInstance<ILineManagementPageService>().GetProductivityReport(gattDevice, characteristicId);
        }

        public static string GetYAxisText()
        {
            // DisplayInKg is a static bool that starts out false, so grams are reported until a
            // powder chart finds a slot above 1000.
            return DisplayInKg ? AppResourceStrings.Powderflow_Kg : AppResourceStrings.Powderflow_G;
        }
    }

}
