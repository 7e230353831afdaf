namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using MyCore.FW.Classe;

    [ComplexType]
    [ValueConversion(typeof(Boolean), typeof(GridLength))]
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
                // A true value yields a proportional (star) width; both results are GridLengths, as
                // a binding does not convert a converter's result to its target's type.
                return new GridLength(1, GridUnitType.Star);
            }

            return new GridLength(100);
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
