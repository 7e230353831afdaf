/*
 * Compares a bound value with the converter parameter and returns a boolean, inverted once
 * SetInverted(true) has been called. An array parameter means a match against any of its elements.
 * ConvertBack writes the parameter back when the boolean is in the matching state.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;

    [ComplexType]
    public sealed class ConverterEquality : IValueConverter
    {
        private bool _IsNonEquality;

        internal ConverterEquality()
        {
            this.SetInverted(false);
        }

        private bool IsNonEquality
        {
            get { return _IsNonEquality; }
        }

        internal void SetInverted(bool isNonEquality)
        {
            _IsNonEquality = isNonEquality;
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            bool isEqual;

            // With a null value an array matches when it holds a null element; otherwise
            // membership is checked with IsIn against the array's non-null elements.
            if (parameter is Array array)
            {
                if (value == null)
                {
                    isEqual = array.ToEnumerable().Any(e => e == null);
                }
                else
                {
                    isEqual = value.IsIn(array.OfType<object>().ToArray());
                }
            }
            else
            {
                // Object.Equals accepts a null on either side, so null equals only null.
                isEqual = Object.Equals(value, parameter);
            }

            // Returns isEqual unchanged when not inverted and its negation when inverted; e.g.
            // equal and inverted gives false.
            return isEqual == (this.IsNonEquality == false);
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // True (false when inverted) sends the parameter back to the source; the other state
            // returns UnsetValue so the source is left unchanged.
            if ((Boolean)value == !this.IsNonEquality)
            {
                return parameter;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
