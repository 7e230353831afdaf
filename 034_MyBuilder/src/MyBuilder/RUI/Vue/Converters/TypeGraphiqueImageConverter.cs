/*
 * Maps a nullable chart type to its image through the enum's GetImage, and returns null when no
 * type is set. Values of any other type fail the cast. ConvertBack throws.
 */
using GalroVik.RUI.Vue.Resources;
using MyTableur.FW.FW.MyEnum;

using System;
using System.Globalization;
using System.Windows;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{


    public sealed class TypeGraphiqueImageConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnumTypeGraphique? typeGraphique = (EnumTypeGraphique?)value;
            if (typeGraphique == null)
                return null;

            return typeGraphique.Value.GetImage();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
