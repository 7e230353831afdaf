using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur d'une épaisseur pour ajouter la valeur fournie en paramètre.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public sealed class ConverterAddDoubleToThickness : IValueConverter
    {
        #region Propriétés

        /// <summary>
        /// Obtient ou définit si on ajoute la valeur à Gauche.
        /// </summary>
        /// <value>
        /// Si true, ajoute à gauche.
        /// </value>
        public bool IsAjouterLeft { get; set; }

        /// <summary>
        /// Obtient ou définit si on ajoute la valeur en Haut.
        /// </summary>
        /// <value>
        /// Si true, ajoute en haut.
        /// </value>
        public bool IsAjouterTop { get; set; }

        /// <summary>
        /// Obtient ou définit si on ajoute la valeur à droite.
        /// </summary>
        /// <value>
        /// Si true, ajoute à droite.
        /// </value>
        public bool IsAjouterRight { get; set; }

        /// <summary>
        /// Obtient ou définit si on ajoute la valeur en bas.
        /// </summary>
        /// <value>
        /// Si true, ajoute en bas.
        /// </value>
        public bool IsAjouterBottom { get; set; }

        #endregion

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
            // Values that are not a Thickness are passed through unchanged.
            if (value is Thickness tmp)
            {
                // The parameter is parsed with the current thread culture. If it does not parse,
                // the thickness is returned unchanged. For example, with Left and Top set, a
                // Thickness(1,2,3,4) with the parameter "5" gives Thickness(6,7,3,4).
                if (double.TryParse(parameter?.ToString(), out var param))
                    return new Thickness(IsAjouterLeft ? tmp.Left + param : tmp.Left, IsAjouterTop ? tmp.Top + param : tmp.Top, IsAjouterRight ? tmp.Right + param : tmp.Right, IsAjouterBottom ? tmp.Bottom + param : tmp.Bottom);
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
