using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur d'un booléen en un SolidColorBrush prédéfinis
    /// </summary>
    [ValueConversion(typeof(bool), typeof(SolidColorBrush))]
    public sealed class ConverterBoolToSolidColorBrush : IValueConverter
    {
        #region Méthodes publiques

        /// <summary>
        /// Convertit la valeur pour sa transmission à la source.
        /// </summary>
        /// <param name="value">La valeur produite par la cible du binding.</param>
        /// <param name="targetType">Le Type de conversion.</param>
        /// <param name="parameter">Le paramètre Un Tableau de SolidColorBrush : 1 - Couleur si true, 2 - Couleur si false.</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If the parameter is missing or wrong, or the value is not a bool, a red brush is
            // returned.
            if (parameter is SolidColorBrush[] tab && tab.Length == 2 && value is bool b)
                return b ? tab[0] : tab[1];

            // A new brush is created on each call.
            return new SolidColorBrush(Colors.Red);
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
