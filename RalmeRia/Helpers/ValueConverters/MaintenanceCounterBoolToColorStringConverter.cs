using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// Red for a wear part that needs maintenance, otherwise the entry's default background.
    /// </summary>
    public class MaintenanceCounterBoolToColorStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? Color.Red : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
