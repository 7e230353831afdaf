using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using GalroVik.FW.Helper;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur de System.Drawing.Color en chaine permettant de récupérer la couleur Hexadécimal et l'opacité.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public sealed class ConverterColorToString : IValueConverter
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
            // This accepts a System.Drawing colour or a WPF media colour. Any other value gives an
            // empty string.
            Color? color = value switch
            {
                Color colorDrawing => colorDrawing,
                System.Windows.Media.Color colorMedia => Color.FromArgb(colorMedia.A, colorMedia.R, colorMedia.G, colorMedia.B),
                _ => null
            };

            return color?.ToHexaWithOpacityInversed() ?? string.Empty;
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
            // This converts a WPF media colour to a System.Drawing colour with the same ARGB
            // channels. Any other value gives null.
            if (value is System.Windows.Media.Color color)
            {
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            return null;
        }
        #endregion
    }
}
