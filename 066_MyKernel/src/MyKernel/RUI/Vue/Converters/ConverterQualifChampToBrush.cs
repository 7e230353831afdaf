/*
 * Maps a field qualification enum value to a brush from CouleursItemsHelper, with one brush for
 * Dimension and one for Indicateur. An unset source gives null, a non-enum value gives red, and
 * any other enum value throws.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Helper;

/// <summary>
/// Convertisseur retournant le nom de la couleur de qualification de la dimension
/// </summary>
public sealed class ConverterQualifChampToBrush:IValueConverter
{

    #region Constructeurs

    public ConverterQualifChampToBrush()
    {
    }


    #endregion

    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // This runs before the type test, so an unset source returns null rather than the red
        // brush.
        if (value == DependencyProperty.UnsetValue)
            return null;

        if(value is EnumQualification enumeration)
        {
            switch (enumeration)
            {
                // ReSharper disable ArrangeStaticMemberQualifier
                case EnumQualification.Dimension:
                    return CouleursItemsHelper.ModeleTpsReelOuDimensionAnalyse;
                case EnumQualification.Indicateur:
                    return CouleursItemsHelper.ModeleAutoOuIndicateur;
                // ReSharper restore ArrangeStaticMemberQualifier
                default:
                    // Thrown for any enum value other than Dimension and Indicateur.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Reached for null or for any value that is not an EnumQualification.
        return Brushes.Red;
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
