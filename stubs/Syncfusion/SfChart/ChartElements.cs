// Stand-in for Syncfusion.SfChart.XForms: the title, axis and series types that SfChart's callers set.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartTitle
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public Color BackgroundColor { get; set; } = Color.Default;
        public double BorderWidth { get; set; }
        public Color BorderColor { get; set; } = Color.Default;
    }

    public class ChartAxisTitle
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
    }

    public class ChartAxisLabelStyle
    {
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; }
    }

    public abstract class ChartAxis
    {
        public ChartAxisLabelStyle LabelStyle { get; set; } = new ChartAxisLabelStyle();
        public ChartAxisTitle Title { get; set; } = new ChartAxisTitle();
    }

    public class CategoryAxis : ChartAxis
    {
        public double LabelRotationAngle { get; set; }
    }

    /// <summary>
    /// No members here; Syncfusion's NumericalAxis also takes Minimum, Maximum and Interval.
    /// </summary>
    public class NumericalAxis : ChartAxis
    {
    }

    public abstract class ChartSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public bool EnableAnimation { get; set; }
    }

    public class ColumnSeries : ChartSeries
    {
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }
}
