using System;
using System.Globalization;
using RalmeRia.Common;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// True when a kV value is the power boost, either as the device holds it (101) or as it is shown (110).
    /// </summary>
    public class PowerboostValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => IsPowerboost(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        internal static bool IsPowerboost(object value)
        {
            return double.TryParse(value?.ToString(), out var kv)
                   && (kv == AppConstants.PowerBoostKvHwValue || kv == AppConstants.PowerBoostDisplayValue);
        }
    }
}
