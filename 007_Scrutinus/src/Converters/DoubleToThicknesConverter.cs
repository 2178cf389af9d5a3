using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Scrutinus.Converters
{
    /// <summary>
    /// Turns a width in pixels (a column's ActualWidth) into the GridLength of a column
    /// definition.
    /// </summary>
    public class DoubleToThicknesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new GridLength(value is double ? (double)value : 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((GridLength)value).Value;
        }
    }
}
