/*
 * Maps a bound string to Visibility: null or empty text collapses the element and any other text
 * shows it. The outcome is swapped when the converter was built with isInverted set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterStringToVisibility : IValueConverter
    {
        #region Fields

        private readonly bool _IsInverted;

        #endregion Fields

        #region Constructors

        public ConverterStringToVisibility(bool isInverted)
        {
            _IsInverted = isInverted;
        }

        #endregion Constructors

        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whitespace-only text is not empty here, so " " counts as content and gives Visible
            // when not inverted.
            if (string.IsNullOrEmpty((string)value))
            {
                return _IsInverted ? Visibility.Visible : Visibility.Collapsed;
            }
            return _IsInverted ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
