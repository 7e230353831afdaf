/*
 * Gives a border thickness of 2 when any bound value is exactly true, and 1 otherwise.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Converter qui retourne l'épaisseur des bordures d'un quadrillage formaté
/// </summary>
[ValueConversion(typeof(Boolean), typeof(Double))]
public sealed class ConverterEpaisseurBordureTotauxSparklines : IMultiValueConverter
{
    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    /// <summary>
    /// Null, false and non-Boolean values such as DependencyProperty.UnsetValue all count as not
    /// set, so an empty array or [false, null] gives 1d and [null, true] gives 2d.
    /// </summary>
    public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture) =>
        values.Any(v => v is true)
            ? 2d
            : 1d;

    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();

    #endregion

    #endregion
}
