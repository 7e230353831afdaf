/*
 * Reads a bound string as a bool and writes a bool back as "True" or "False". IsInverted inverts
 * the result in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterStringValueToBool : IValueConverter
    {
        private bool _IsInverted;
        #region Properties

        public bool IsInverted
        {
            get { return _IsInverted; }
            set { _IsInverted = value; }
        }

        #endregion Properties

        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string and empty values give false before inversion is applied, so IsInverted
            // does not turn them into true.
            if (value is not string vString) return false;

            if (string.IsNullOrEmpty(vString)) return false;
            // Text that is not a bool literal counts as true, so "abc" gives true while "false"
            // gives false.
            if (!bool.TryParse(vString, out bool vbool))
            {
                vbool = true;
            }

            if (IsInverted)
                return !vbool;
            return vbool;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool vBool = (bool)value;

            if (IsInverted)
                vBool = !vBool;

            // The round trip is symmetric: with IsInverted set, a true target value stores
            // "False".
            if (!vBool)
                return bool.FalseString;

            return bool.TrueString;
        }

        #endregion Methods
    }
}
