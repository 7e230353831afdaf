/*
 * Maps a nullable gauge type to its image with EnumTypeJaugeHelper.GetImage. A null value gives
 * null, and a value of another type fails the nullable cast. ConvertBack throws.
 */
using System;
using System.Globalization;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{

    public sealed class TypeJaugeImageConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnumTypeJauge? typeJauge = (EnumTypeJauge?)value;
            if (typeJauge == null)
                return null;

            return EnumTypeJaugeHelper.GetImage(typeJauge.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
