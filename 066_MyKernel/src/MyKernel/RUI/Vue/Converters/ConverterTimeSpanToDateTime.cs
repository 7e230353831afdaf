/*
 * Turns a bound TimeSpan into a DateTime by adding it to default(DateTime), the minimum date at
 * midnight, so a span under a day becomes that time of day. Other values pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

public sealed class ConverterTimeSpanToDateTime : IValueConverter
{
    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is TimeSpan timeSpan)
            return new DateTime() + timeSpan;
        else
            return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
