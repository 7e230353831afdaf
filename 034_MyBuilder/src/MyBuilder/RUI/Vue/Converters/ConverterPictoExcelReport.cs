using System;
using System.Globalization;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Only ConvertBack is shown here, and it throws.
/// </summary>
public sealed class ConverterPictoExcelReport : DataConverter
{
    #region Méthodes Publiques

    #region IValueConverter Membres

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

    #endregion
}
