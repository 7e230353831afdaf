/*
 * Picks the brush used to draw the label of an EnumResultatLog value, choosing between
 * Couleurs.RougeWarning, Couleurs.Gris32Foreground and Brushes.Orange.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using MyKernel.BI.BI.Classe;
    using MyCore.FW.Classe;
    using GalroVik.RUI.Vue.Resources;

    [ComplexType]
    public sealed class ConverterCouleurLibelleResultatETL : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset binding value returns null here, because casting that marker object to the
            // enum would throw.
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            // Any other value must be a boxed EnumResultatLog, or this cast throws.
            switch ((EnumResultatLog)value)
            {
                case EnumResultatLog.Problem:
                    // A problem is drawn as a warning, success in the normal grey, every other
                    // result in orange.
                    return Couleurs.RougeWarning;
                case EnumResultatLog.OK:
                    return Couleurs.Gris32Foreground;
            }
            return Brushes.Orange;
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
