/*
 * Picks the margin for a data grid cell from a base thickness, and zeroes its right side on the
 * last column. The base comes from the converter parameter if one is given, otherwise from an
 * optional third bound value, otherwise zero. values[0] is the column index and values[1] the
 * column count.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterDataGridColumnIndexToThickness : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object v0;
            // Starting at zero means unset inputs still produce a Thickness.
            Thickness? defaultThickness = new Thickness(0);

            if (parameter != null)
            {
                ThicknessConverter converter = new ThicknessConverter();
                // A parameter such as "4,2,4,2" is parsed by ThicknessConverter and takes
                // precedence over values[2].
                defaultThickness = converter.ConvertFrom(parameter) as Thickness?;
            }
            else if (values.Length > 2 && values[2] != DependencyProperty.UnsetValue)
            {
                defaultThickness = values[2] as Thickness?;
            }

            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return defaultThickness;
            }

            v0 = values[0];
            if (v0 is int index)
            {

                object v1 = values[1];

                if (v1 is int count)
                {
                    if (defaultThickness != null)
                    {
                        // Example: base (4,2,4,2) with index 2 and count 3 gives (4,2,0,2), while
                        // index 1 keeps (4,2,4,2).
                        if (index == (count - 1))
                        {
                            return new Thickness(defaultThickness.Value.Left, defaultThickness.Value.Top, 0, defaultThickness.Value.Bottom);
                        }
                        else
                        {
                            return defaultThickness.Value;
                        }
                    }
                }
            }


            // Reached when the index or the count is not an int, so the base is returned
            // unchanged.
            return defaultThickness;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
