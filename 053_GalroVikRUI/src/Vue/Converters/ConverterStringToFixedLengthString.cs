/*
 * Shortens a bound string to a maximum length and adds a trailing "...", and shows a placeholder
 * when the string is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterStringToFixedLengthString : IMultiValueConverter
    {
        #region Fields

        /// <summary>
        /// Default maximum, used whenever the converter parameter does not parse as an int.
        /// </summary>
        private readonly int _FixedLength;

        #endregion Fields

        #region Constructors

        public ConverterStringToFixedLengthString(int fixedLength)
        {
            _FixedLength = fixedLength;
        }

        #endregion Constructors

        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return string.Empty;
            
            if (!int.TryParse((string)parameter, out var length))
                length = _FixedLength;

            // values[0] is the text. Anything that is not a string is treated as empty.
            string sourceString = values[0] as string;
            if (sourceString == null)
                sourceString = string.Empty;

            // values[1], if bound, is the placeholder returned for empty text.
            string placeholderString = values.Length >= 2 ? (string)values[1] : string.Empty;

            if (string.IsNullOrEmpty(sourceString))
                return placeholderString;
            
            if (sourceString.Length <= length)
                return sourceString;

            // Example: length 5 and "Bonjour monde" give "Bonjo...", so the result can exceed the
            // limit by the three dots.
            return sourceString.Substring(0, length) + "...";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
