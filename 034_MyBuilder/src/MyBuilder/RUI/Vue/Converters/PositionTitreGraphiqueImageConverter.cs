/*
 * Turns a nullable chart-title position into an image. It delegates to the enum's GetImage,
 * passing the instance's IsJauge flag, and returns null when no position is set. ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{


    public sealed class PositionTitreGraphiqueImageConverter : DataConverter
    {
        #region Champs

        /// <summary>
        /// This is a public mutable field on a shared instance. Converters creates one instance
        /// with it true and one with it false, and changing it later affects every binding that
        /// uses that instance.
        /// </summary>
        public bool IsJauge;

        #endregion

        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast accepts null, but any value other than a boxed
            // EnumPositionTitreGraphique fails here.
            EnumPositionTitreGraphique? positionTitreGraphique = (EnumPositionTitreGraphique?)value;
            if (positionTitreGraphique == null)
                return null;

            return positionTitreGraphique.Value.GetImage(IsJauge);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
