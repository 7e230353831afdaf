/*
 * Builds the caption for renaming a field: a value implementing INom gives rs_RenommerChamp
 * formatted with its Nom, while null or any other value gives the generic rs_RenommerLeChamp;
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;

namespace MyBuilder.RUI.Vue.Converters;

public sealed class ConverterChampToString : IValueConverter
{
    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        if (value is INom nom)
            return String.Format(Traduction.rs_RenommerChamp, nom.Nom);

        return Traduction.rs_RenommerLeChamp;
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion

    #endregion
}
