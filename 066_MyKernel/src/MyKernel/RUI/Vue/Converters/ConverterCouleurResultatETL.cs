/*
 * Maps an EnumResultatLog value to a brush using brushes handed to the internal constructor: OK
 * gets the selected-line brush, Problem the white-red brush, and any other result
 * Brushes.DeepPink.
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
    public sealed class ConverterCouleurResultatETL : IValueConverter
    {
        /// <summary>
        /// Set once by the constructor; Convert returns _LineSelected and _WhiteRed as given, not
        /// copies.
        /// </summary>
        private readonly Brush _LineSelected, _WhiteRed, _Fond;

        internal ConverterCouleurResultatETL(Brush lineSelected, Brush whiteRed, Brush fond)
        {
            this._LineSelected = lineSelected;
            this._WhiteRed = whiteRed;
            this._Fond = fond;
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset binding value returns null, since casting that marker object to the enum
            // would throw.
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            switch ((EnumResultatLog)value)
            {
                case EnumResultatLog.OK:
                    return this._LineSelected;
                case EnumResultatLog.Problem:
                    return this._WhiteRed;
            }
            return Brushes.DeepPink;
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
