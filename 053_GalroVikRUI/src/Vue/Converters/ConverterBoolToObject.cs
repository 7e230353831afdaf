using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertir booleen en object selon l'état actvive ou non et converstion inversé ou non.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public sealed class ConverterBoolToObject : IValueConverter, IMultiValueConverter
    {
        private bool _isInversed;
        #region Propriétés

        /// <summary>
        /// Obtient ou définit si les actions sont inversées.
        /// </summary>
        /// <value>
        /// <c>true</c> si inversé; sinon, <c>false</c>.
        /// </value>
        public bool IsInversed
        {
            get => _isInversed;
            set => _isInversed = value;
        }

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
            if (value == DependencyProperty.UnsetValue)
                return null;

            object first;
            object second;
            // With an array parameter, the first item is for true and the second for false. The
            // array must have at least two elements.
            if (parameter is Array stab)
            {
                first = stab.GetValue(0);
                second = stab.GetValue(1);
            }
            else
            {
                // With a single parameter, it is returned for true, and null for false.
                first = parameter;
                second = null;
            }

            // IsInversed swaps the two results. A value that is not a bool always gives the second
            // result.
            if (value is bool b && (!IsInversed && b || IsInversed && !b))
                return first;

            return second;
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

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value  indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of indicates that the converter did not produce a value, and that the binding will use the value instead.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(item => item == DependencyProperty.UnsetValue))
                return null;

            // The values are the condition, then the value for true, then the value for false. The
            // first value must be a bool and there must be at least three.
            if ((bool)values[0])
                return values[1];

            return values[2];
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
