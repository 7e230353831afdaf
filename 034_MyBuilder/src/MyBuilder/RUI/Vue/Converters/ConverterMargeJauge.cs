/*
 * Computes a Thickness that positions a gauge marker from three bound integers: the current value
 * (values[0]) and two bounds (values[1] and values[2]). The value's position between the bounds
 * becomes a percentage, and that percentage and its remainder are scaled onto a 44-unit span. A
 * null parameter gives offset margins, and a non-null parameter gives negative margins. Any unset
 * input returns an empty Thickness, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using DataConverter = System.Windows.Data.IMultiValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{
    public sealed class ConverterMargeJauge : DataConverter
    {
        #region Méthodes Publiques

        #region IMultiValueConverter Membres

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unresolved binding supplies DependencyProperty.UnsetValue. Returning a zero
            // Thickness avoids the int casts below failing on it.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return new Thickness();
            }
            if (values[1] == DependencyProperty.UnsetValue)
            {
                return new Thickness();
            }
            if (values[2] == DependencyProperty.UnsetValue)
            {
                return new Thickness();
            }
            int acutalValue = (int)values[0];
            double pourcPasse;
            double pourcReste;
            // Each of the three values must be a boxed int. If both bounds are equal, ecartMax is
            // 0 and the double division gives infinity or NaN.
            double ecartMax = (int)values[1] - (int)values[2];
            Thickness marge = new Thickness();
            // For example, actual 50, values[1] 100 and values[2] 0 give ecartMax 100 and
            // pourcPasse 50. Values outside the bounds are not clamped.
            pourcPasse = ((acutalValue - (double)(int)values[2]) * 100) / ecartMax;
            double pourcRestant = 100 - pourcPasse;
            // Continuing the example, 50 percent of 44 gives pourcReste 22 and pourcPasse 22.
            pourcReste = (pourcRestant * 44) / 100;
            pourcPasse = (pourcPasse * 44) / 100;
            // Only whether the parameter is null matters; its value is never read.
            if (parameter == null)
            {
                // With the example numbers, Left and Right are both 22 − 4.5 = 17.5.
                marge.Left = pourcPasse - 4.5;
                marge.Right = pourcReste - 4.5;
            }
            else
            {
                // With the example numbers, both margins become −22. Note that the passed and
                // remaining parts are swapped between the sides here.
                marge.Left = -pourcReste;
                marge.Right = -pourcPasse;
            }
            return marge;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        #endregion
    }
}
