/*
 * Shows a number with the StringHelper.Pourcent suffix appended and reads edited text back as an
 * int. A null value shows only the suffix. ConvertBack strips the suffix case-insensitively and
 * returns an int up to 999; text that fails to parse, or parses above 999, is returned unchanged.
 */
using MyCore.FW.Helper;

using System;
using System.Globalization;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters;

public sealed class ConverterPourcentage : DataConverter
{
    #region Méthodes Publiques

    #region IValueConverter Membres

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value + StringHelper.Pourcent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object returnValue = value;
        // This cast requires string input from the target.
        string returnValueStr = StringHelper.Remplacer((string)value, StringHelper.Pourcent, string.Empty, StringComparison.OrdinalIgnoreCase);
        int result;
        if (int.TryParse(returnValueStr, out result))
        {
            // For example, text that parses to 1200 is rejected by returning the original text.
            // Negative numbers are not bounded.
            if (result > 999)
            {
                return returnValue;
            }

            return result;
        }

        return returnValue;
    }

    #endregion

    #endregion
}
