/*
 * Turns a comparison between a bound value and the converter parameter into a Visibility. Equal
 * values show the element and unequal ones get NonVisibleVisibility, Collapsed by default; setting
 * IsNonEquality swaps the two outcomes. Both settings are public read-write properties, so they
 * can be set where the converter is declared.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows;
    using MyCore.FW.Helper;
    using System.Linq;
    using MyCore.FW.Classe;

    [ComplexType]
    public sealed class ConverterEqualityVisibility : IValueConverter
    {
        private bool _IsNonEquality;
        private Visibility _NonVisibleVisibility;

        public ConverterEqualityVisibility()
        {
            this.NonVisibleVisibility = Visibility.Collapsed;
            this.IsNonEquality = false;
        }

        public bool IsNonEquality
        {
            get { return this._IsNonEquality; }
            set { this._IsNonEquality = value; }
        }
        public Visibility NonVisibleVisibility
        {
            get { return this._NonVisibleVisibility; }
            set { this._NonVisibleVisibility = value; }
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            bool isEqual;

            // A null value is equal only to a null parameter; in particular it never matches an
            // array parameter, even one holding null.
            if (value == null)
            {
                isEqual = parameter == null;
            }
            else
            {
                // An array parameter matches when the value is among its non-null elements,
                // checked with IsIn.
                if (parameter is Array array)
                {
                    isEqual = value.IsIn(array.OfType<object>().ToArray());
                }
                else
                {
                    // Uses the value's own Equals, so a boxed 1 does not match the string
                    // parameter "1".
                    isEqual = value.Equals(parameter);
                }
            }

            if (this.IsNonEquality)
            {
                // Example: an equal value with IsNonEquality set returns NonVisibleVisibility and
                // so hides the element.
                return isEqual ? this.NonVisibleVisibility : Visibility.Visible;
            }
            else
            {
                return isEqual ? Visibility.Visible : this.NonVisibleVisibility;
            }
        }

        [NotLocalizable("NIE => Rien")]
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
