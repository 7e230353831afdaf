namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using MyCore.FW.Classe;

    [ComplexType]
    [ValueConversion(typeof(Boolean), typeof(Double))]
    public sealed class ConverterColumnWidth : IValueConverter
    {
        /// <summary>
        /// A null or unset value counts as false, which gives the fixed width.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Boolean val = false;
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                val = (Boolean)value;
            }

            if (val)
            {
                // double.Parse on "*" throws a FormatException, so a true value does not yield a
                // width.
                return double.Parse(s: "*");
            }

            return Double.Parse(s: "100");
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
