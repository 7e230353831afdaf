/*
 * Reads one property of a dictionary entry for a binding: values[0] is the dictionary, values[1]
 * the key and the converter parameter the property name.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;

    [ComplexType]
    public sealed class ConverterDictionaryToObjectProperty : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few values, a non-dictionary first value, a null key or a non-string parameter
            // all throw NotSupportedException rather than returning a default.
            if (values.Length < 2 || !(values[0] is IDictionary dictionary) || values[1] == null || !(parameter is string propertyName))
            {
                throw new NotSupportedException();
            }
            object entry = dictionary[values[1]];
            // A null entry, or a property name not found on the entry's runtime type, yields null
            // here.
            object propertyValue = entry?.GetType().GetProperty(propertyName)?.GetValue(entry);
            if (propertyValue == null)
            {
                if (!targetType.IsValueType)
                {
                    return null;
                }
                // For value-type targets null is replaced by the type's default, e.g. 0 for Int32
                // or false for Boolean.
                propertyValue = Activator.CreateInstance(targetType);
            }
            return propertyValue;
        }

        [NotLocalizable("NIE => Rien")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
