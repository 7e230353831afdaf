using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Convertisseur renvoyant la moitie de la difference entre la premiere et la seconde valeur.
/// </summary>
internal sealed class HalfDifferenceConverter : IMultiValueConverter
{
    /// <summary>
    /// Calcule la moitie de la difference entre les deux valeurs.
    /// </summary>
    /// <param name="values">Valeurs (deux doubles).</param>
    /// <param name="targetType">Type cible.</param>
    /// <param name="parameter">Parametre.</param>
    /// <param name="culture">Culture.</param>
    /// <returns>La moitie de la difference.</returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Both values must be boxed doubles, or the cast throws. Example: 200 and 50 give 75, the
        // offset that centers a 50-wide element in a 200-wide space.
        return ((double)values[0] - (double)values[1]) / 2d;
    }

    /// <summary>
    /// Conversion inverse non supportee.
    /// </summary>
    /// <param name="value">Valeur.</param>
    /// <param name="targetTypes">Types cibles.</param>
    /// <param name="parameter">Parametre.</param>
    /// <param name="culture">Culture.</param>
    /// <returns>Rien.</returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // One-way only; a two-way binding that writes back throws here.
        throw new NotSupportedException();
    }
}
