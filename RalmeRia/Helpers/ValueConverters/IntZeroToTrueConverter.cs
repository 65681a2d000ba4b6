using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// True for a count of zero, so an element bound to a list's Count shows only while the list is empty.
    /// </summary>
    public class IntZeroToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (int)value == 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
