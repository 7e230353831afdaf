namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Convertit une string sur un champ et renvoie null si le champ est vide
/// </summary>
public sealed class ConverterToolTip : IValueConverter
{
    #region Constructeurs

    public ConverterToolTip()
    {
    }


    #endregion

    #region Méthodes publiques

    /// <summary>
    /// Empty or whitespace text gives null so that no empty tooltip is shown.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string valeur)
            return null;
        return string.IsNullOrWhiteSpace(valeur) ? null : valeur.Trim();
   }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
      // Returns the text unchanged, without the trim applied on the way in.
      return value;
    }


    #endregion
}
