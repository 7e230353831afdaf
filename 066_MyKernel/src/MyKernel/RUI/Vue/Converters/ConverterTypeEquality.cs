/*
 * Tells a binding whether the bound object's exact runtime type equals the Type passed as the
 * converter parameter. Subclasses do not match, and a null value or a non-Type parameter yields
 * false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

public sealed class ConverterTypeEquality : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return false;

        if (parameter is Type type) return type == value.GetType();

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
