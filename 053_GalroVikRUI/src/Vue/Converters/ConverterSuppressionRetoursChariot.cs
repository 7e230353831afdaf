/*
 * Removes line breaks from a bound string by passing it to StringHelper.ReplaceNewLine with an
 * empty replacement.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Vue.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public sealed class ConverterSuppressionRetoursChariot : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not strings become null through the as cast. Null or empty strings
            // are returned without calling the helper.
            string vString = value as string;

            if(!string.IsNullOrEmpty(vString))
                return StringHelper.ReplaceNewLine(vString, string.Empty);
            return vString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
