using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// Turns the voltage row's ValueChanged arguments (the entry's text change) into whether the new
    /// value is the power boost.
    /// </summary>
    public class PowerboostValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PowerboostValueConverter.IsPowerboost(value is TextChangedEventArgs e ? e.NewTextValue : value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
