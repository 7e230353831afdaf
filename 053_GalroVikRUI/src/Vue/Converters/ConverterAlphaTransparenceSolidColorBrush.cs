using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur du AlphaTransparence d'un SolidColorBrush
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public sealed class ConverterAlphaTransparenceSolidColorBrush : IValueConverter
    {
        #region Méthodes publiques

        /// <summary>
        /// Convertit la valeur pour sa transmission à la source.
        /// </summary>
        /// <param name="value">La valeur produite par la cible du binding.</param>
        /// <param name="targetType">Le Type de conversion.</param>
        /// <param name="parameter">Le paramètre, la valeur de l'AlphaTransparence en string</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If the value is unset, the result is null, so no brush is produced while the binding
            // has no value yet.
            if (value == DependencyProperty.UnsetValue)
                return null;

            if (value is SolidColorBrush solidColorBrush)
            {
                // The alpha must parse as a byte, from 0 to 255. Otherwise the brush is returned
                // unchanged. For example, "128" gives the same colour at about half opacity.
                if (parameter is string param && byte.TryParse(param, out var alpha))
                    return new SolidColorBrush(new Color() { A = alpha, R = solidColorBrush.Color.R, G = solidColorBrush.Color.G, B = solidColorBrush.Color.B });
            }

            return value;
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
