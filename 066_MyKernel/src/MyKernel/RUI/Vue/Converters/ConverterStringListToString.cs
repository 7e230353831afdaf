/*
 * Joins a list of strings into one multi-line string, with one item on each line.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

/// <summary>
/// Convertit une liste de chaînes de caractères en une chaîne de caractères
/// </summary>
public class ConverterStringListToString : IValueConverter
{

    #region Constructeurs

    public ConverterStringListToString()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // This is a direct cast, so the bound value must be a List<string>.
        List<string> list = (List<string>)value;

        // Example: [" a", "b "] becomes "a", a newline, then "b". Trim acts only on the two ends
        // of the joined text, not between items.
        if (list.Any())
            return list.Aggregate((current, next) => $"{current}{Environment.NewLine}{next}").Trim();

        return string.Empty;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
