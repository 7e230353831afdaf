/*
 * Picks a border brush from two or four bound flags: SolidColorBrushProduit for the grid's top or
 * bottom edge, Gris32Foreground for a bordered formatted row, and GrisBA otherwise or when any
 * input is neither Boolean nor null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using GalroVik.RUI.Vue.Resources;

namespace MyBuilder.RUI.Vue.Converters;

/// <summary>
/// Converter qui retourne la couleur des bordures d'un quadrillage formaté
/// </summary>
[ValueConversion(typeof(Boolean), typeof(SolidColorBrush))]
public sealed class ConverterCouleurBordureTotauxSparklines : IMultiValueConverter
{
    #region Méthodes d'instance

    #region Méthodes de IValueConverter

    public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
        // Four values mean grid top, grid bottom, format top and format bottom; two values supply
        // only the two bottom flags, and both top flags are forced to false.
        const Int32 nombreElementsValeurs1 = 4;
        const Int32 nombreElementsValeurs2 = 2;

        Boolean? isBordureHautQuadrillage = null;
        Boolean? isBordureBasQuadrillage = null;
        Boolean? isBordureHautFormat = null;
        Boolean? isBordureBasFormat = null;

        // Null passes this check, and the grid flags are then tested with != false, so a null grid
        // flag selects the product brush. For example, [false, null, false, false] gives
        // SolidColorBrushProduit and [false, false, true, false] gives Gris32Foreground. A count
        // other than two or four leaves every flag null and also ends on the product brush.
        if (values.All(v => v is Boolean or null))
        {
            if (values.Length == nombreElementsValeurs1)
            {
                isBordureHautQuadrillage = values[0] as Boolean?;
                isBordureBasQuadrillage = values[1] as Boolean?;
                isBordureHautFormat = values[2] as Boolean?;
                isBordureBasFormat = values[3] as Boolean?;
            }
            else if (values.Length == nombreElementsValeurs2)
            {
                isBordureHautQuadrillage = false;
                isBordureBasQuadrillage = values[0] as Boolean?;
                isBordureHautFormat = false;
                isBordureBasFormat = values[1] as Boolean?;
            }

            // Première ligne ou dernière ligne
            if (isBordureHautQuadrillage != false || isBordureBasQuadrillage != false)
                return CouleursProduit.SolidColorBrushProduit;

            // Première ligne ou dernière ligne formatées
            if (isBordureHautFormat == true || isBordureBasFormat == true)
                return Couleurs.Gris32Foreground;

            return Couleurs.GrisBA;
        }

        return Couleurs.GrisBA;
    }

    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();

    #endregion

    #endregion
}
