using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur d'un booleen en une valeur indiquée.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public sealed class ConverterBoolToChoixString : IValueConverter
    {
        #region Méthodes publiques

        /// <summary>
        /// Convertit la valeur pour sa transmission à la source.
        /// </summary>
        /// <param name="value">La valeur produite par la cible du binding.</param>
        /// <param name="targetType">Le Type de conversion.</param>
        /// <param name="parameter">Le paramètre.</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be an array of exactly two strings. Otherwise the result is an
            // empty string.
            if (!(parameter is string[] choix) || choix.Length != 2)
                return string.Empty;

            // A null value or one that is not a bool counts as false and gives the second choice.
            // True gives the first.
            return (value as bool?).GetValueOrDefault()  ? choix[0] : choix[1];
        }

        /// <summary>
        /// Convertit la valeur en provenance de la source.
        /// </summary>
        /// <param name="value">La valeur provenant de la source du binding.</param>
        /// <param name="targetType">Le type vers lequel convertir.</param>
        /// <param name="parameter">Le paramètre.</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
