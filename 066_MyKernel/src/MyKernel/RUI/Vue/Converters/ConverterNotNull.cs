/*
 * Turns a bound value into a boolean that says whether it is non-null, or whether it is null when
 * IsInverse is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Converters;

/// <summary>
/// Renvoi un booléen en fonction de l'inexistence d'une valeur inconnue
/// </summary>
public sealed class ConverterNotNull:IValueConverter
{

    #region Fields

    private bool _IsInverse;


    #endregion
    #region Properties

    public bool IsInverse { get => _IsInverse; set => _IsInverse = value; }


    #endregion

    #region Méthodes publiques

    public object Convert(object value,Type targetType,object parameter,CultureInfo culture)
    {
        // With IsInverse at its default false, a null value gives false and any other object gives
        // true; setting IsInverse swaps both results.
        return IsInverse ? value is null : value is not null;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
