using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur de valeur servant à concatener des valeurs.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public sealed class ConverterAggregate : IValueConverter
    {
        #region Méthodes publiques

        /// <summary>
        /// Convertit la valeur pour sa transmission à la source.
        /// </summary>
        /// <param name="value">La valeur produite par la cible du binding.</param>
        /// <param name="targetType">Le Type de conversion.</param>
        /// <param name="parameter">Le paramètre (on peut mettre string(pour mettre un séparateur entre chaque élément) ou directement un objet sur lequel appliquer un au niveau de la concaténation, comme un TextBlock pour des retours à la ligne par exemple).</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a List<string> is joined. Any other value, including other string collections,
            // is returned unchanged.
            if (value is List<string> list)
            {
                if (list.Count == 0)
                    return string.Empty;

                // A string parameter is used as the separator. For example, ["a","b"] with ", "
                // gives "a, b". Without one, the items are separated by "---" followed by a line
                // break.
                return parameter is string ? (list.Aggregate((x, y) => x + parameter + y)) : (list.Aggregate((x, y) => x + "---" + Environment.NewLine + y));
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
