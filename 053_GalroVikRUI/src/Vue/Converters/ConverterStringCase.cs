/*
 * Changes a string to lower or upper case according to the mode fixed at construction. The reverse
 * conversion returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterStringCase : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Set only by the constructor, so a given instance always applies the same casing.
        /// </summary>
        private readonly EnumStringCasse _Casse;

        #endregion Fields

        #region Enums

        public enum EnumStringCasse
        {
            LowerCase,
            UpperCase
        }

        #endregion Enums

        #region Constructors

        public ConverterStringCase(EnumStringCasse casse)
        {
            _Casse = casse;
        }

        #endregion Constructors

        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string vString = (string)value;

            // Null, empty and whitespace-only strings are returned as they are.
            if (string.IsNullOrWhiteSpace(vString)) return vString;

            string vRetour;
            switch (_Casse)
            {
                case EnumStringCasse.LowerCase:
                    // ToLower and ToUpper without arguments follow the current culture, not the
                    // culture passed to Convert.
                    vRetour = vString.ToLower();
                    break;
                case EnumStringCasse.UpperCase:
                    vRetour = vString.ToUpper();
                    break;
                default:
                    // Reached only for a value cast to EnumStringCasse that lies outside its two
                    // members, and the text is then returned unchanged.
                    vRetour = vString;
                    break;
            }
            return vRetour;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The source receives whatever text the target holds, with no change of case.
            return value;
        }

        #endregion Methods
    }
}
