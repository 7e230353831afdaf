/*
 * Builds a Thickness from a two-item double array: the first item becomes top and bottom, and the
 * second becomes left and right.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterMargin : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double[] wValues = (double[])value;

            double wMarge = wValues[0];
            double wSize = wValues[1];

            // Example: {2, 10} gives (10,2,10,2).
            return new Thickness(wSize, wMarge, wSize, wMarge);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
