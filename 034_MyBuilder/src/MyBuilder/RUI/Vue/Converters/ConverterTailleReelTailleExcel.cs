/*
 * Scales a bound double by 1.375 to give the displayed size. For example, 8.0 becomes 11.0. The
 * value must be a boxed double, so an int fails the cast. ConvertBack throws.
 */
using System;
using System.Globalization;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{

    public sealed class ConverterTailleReelTailleExcel : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value) * 1.375;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
