/*
 * Turns a boolean into a WPF stroke dash pattern: true gives dashes and gaps of 2 stroke
 * thicknesses each, and false gives an empty collection, which draws a solid line. Converting back
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

[ValueConversion(typeof(bool), typeof(DoubleCollection))]
internal sealed class BoolToDashArrayConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((bool)value)
            return new DoubleCollection { 2d, 2d };
        return new DoubleCollection();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
