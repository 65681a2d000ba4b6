/*
 * Holds one chart point as an X and Y double pair, both still settable after construction.
 */
namespace RalmeRia.Dtos
{
    public class ChartDataModel
    {
        public ChartDataModel(double xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public double XValue { get; set; }

        public double YValue { get; set; }
    }
}
