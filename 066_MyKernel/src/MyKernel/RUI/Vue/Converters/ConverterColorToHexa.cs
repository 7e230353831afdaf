/*
 * Turns a bound colour into a hexadecimal string for display, with a second bound boolean that can
 * hide it. Both System.Drawing and WPF media colours are accepted; a media colour is rebuilt as a
 * drawing colour channel by channel before ToHexaString formats it. Design mode, a true hide flag
 * or any other value give an empty string.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Data;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;
    using GalroVik.FW.Helper;
    using GalroVik.RUI.Vue;

    [ComplexType]
    public sealed class ConverterColorToHexa : IMultiValueConverter
    {
        #region Methods

        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (ResourceDictionaryDesign.IsInDesignMode)
            {
                return String.Empty;
            }

            // Reading values[1] below requires the multi-binding to supply at least two values.
            Color? color = null;

            // values[1] is expected to be a boxed bool; an unset or non-bool second binding does not hide the text.
            if(values[1] is bool hide && hide)
            {
                return String.Empty;
            }

            // A value of neither colour type leaves color null and ends in the empty string.
            switch (values[0])
            {
                case Color calueSys:
                    color = calueSys;
                    break;
                case System.Windows.Media.Color value:
                    color = Color.FromArgb(value.A, value.R, value.G, value.B);
                    break;
            }

            if (color != null)
            {
                return ((Color)color).ToHexaString();
            }
            return String.Empty;
        }

        [NotLocalizable("NIE => Rien")]
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
