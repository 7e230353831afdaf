using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertisseur utilisé pour comparer deux valeurs entre elles.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class ComparisonConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // A null value gives null, not false. Otherwise the value is compared with the
            // parameter using Equals on its own type, so a string parameter never equals an enum
            // value.
            return value?.Equals(parameter);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // Only a true value writes the parameter back, for example a checked radio button. A
            // false value leaves the source unchanged.
            return value != null && value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
