/*
 * Shows a chart type's label by delegating to EnumTypeGraphiqueHelper.GetLibelle. A null value
 * gives null, and any non-EnumTypeGraphique value fails the nullable cast. ConvertBack throws.
 */
using System;
using System.Globalization;
using MyTableur.FW.FW.MyEnum;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{

    public sealed class TypeGraphiqueLibelleConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnumTypeGraphique? typeGraphique = (EnumTypeGraphique?)value;
            if (typeGraphique == null)
                return null;

            return EnumTypeGraphiqueHelper.GetLibelle(typeGraphique.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
