/*
 * Turns a bound boolean into a font style. Only a boxed true gives Italic; false, null and
 * non-bool values all give Normal. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{


    public sealed class ItalicConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool) value)
            {
                return FontStyles.Italic;    
            }
            return FontStyles.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
