/*
 * Unwraps a nullable bool, and replaces null with a default taken from the converter parameter, or
 * with false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Converter pour transformer un bool nullable en bool
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(bool))]
    public class ConverterNullableBoolToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? vValuenullable = (bool?)value;
            if (vValuenullable != null)
            {
                return vValuenullable.Value;
            }

            if (parameter != null)
            {
                // The parameter must be a string such as "True". bool.TryParse ignores case, so a
                // null value with parameter "true" yields true, while text that cannot be parsed
                // falls through to false.
                if (bool.TryParse((string)parameter, out bool defaultValue))
                {
                    return defaultValue;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
