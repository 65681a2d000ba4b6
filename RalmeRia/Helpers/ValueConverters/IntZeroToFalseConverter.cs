using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// False for a count of zero, so an element bound to a list's Count hides while the list is empty.
    /// </summary>
    public class IntZeroToFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (int)value != 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
