using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalmeRia.Helpers.ValueConverters
{
    /// <summary>
    /// Red while the power boost is displayed, otherwise the control's default color.
    /// </summary>
    public class PowerboostBooleanToColorConverter : IValueConverter
    {
        public static PowerboostBooleanToColorConverter Instance { get; } = new PowerboostBooleanToColorConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? Color.Red : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
