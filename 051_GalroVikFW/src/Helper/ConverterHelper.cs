/*
 * Parses text into nullable decimal and DateTime values. Each outcome comes back as a
 * RetourAvecErreur holding either the value or a translated not-convertible message, so bad input
 * never throws. Decimal parsing first swaps two fixed substrings for the currency decimal
 * separator, then tries decimal and falls back to double. Date parsing tries the supplied culture,
 * then an OLE Automation serial number, then two fixed day-first formats.
 */
using System;
using System.Globalization;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;

namespace GalroVik.FW.Helper
{
    public class ConverterHelper
    {
        #region Constructors

        public ConverterHelper()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// value must not be null, since it is trimmed first. numberFormatInfo may be null: the
        /// substring replacement is then skipped and TryParse falls back to the current culture.
        /// </summary>
        public static RetourAvecErreur<decimal?> ToDecimal(string value, NumberFormatInfo numberFormatInfo)
        {
            string valueTransforme = value.Trim();
            if (numberFormatInfo is not null)
            {
                // Both replacements insert the currency decimal separator, not
                // NumberDecimalSeparator, and match case-insensitively.
                valueTransforme = StringHelper.Remplacer(valueTransforme, "= =", numberFormatInfo.CurrencyDecimalSeparator, StringComparison.OrdinalIgnoreCase);
                valueTransforme = StringHelper.Remplacer(valueTransforme, @"=""""", numberFormatInfo.CurrencyDecimalSeparator, StringComparison.OrdinalIgnoreCase);
            }

            // Decimal is tried first to keep exact digits; double is only a fallback for inputs
            // decimal rejects, such as exponents beyond its range; values beyond decimal's range
            // yield the error result.
            if (decimal.TryParse(valueTransforme, NumberStyles.Any, numberFormatInfo, out decimal val))
            {
                return RetourAvecErreurHelper.Create<decimal?>(val);
            }

            if (double.TryParse(valueTransforme, NumberStyles.Any, numberFormatInfo, out double val2))
            {
                try
                {
                    return RetourAvecErreurHelper.Create<decimal?>((decimal)val2);
                }
                catch (OverflowException)
                {
                }
            }

            // The message quotes the original untrimmed input.
            return new RetourAvecErreur<decimal?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, value, Traduction.rs_Decimal));
        }

        /// <summary>
        /// Lets a chained result feed straight in: an earlier error is wrapped into the DateTime?
        /// result and no parsing is attempted.
        /// </summary>
        public static RetourAvecErreur<DateTime?> StrToDateTime(RetourAvecErreur<string> calculStrToDateTime, IFormatProvider formatDate)
        {
            if (!RetourAvecErreurHelper.TryGetRetour(calculStrToDateTime, out var value))
            {
                return new RetourAvecErreur<DateTime?>(calculStrToDateTime);
            }

            return StrToDateTime(value, formatDate);
        }

        public static RetourAvecErreur<DateTime?> StrToDateTime(string calculStrToDateTime, IFormatProvider formatDate)
        {
            var valeur = calculStrToDateTime.Trim();
            // null input is not accepted, as Trim runs first; blank or whitespace-only input gives
            // a result created without a value instead of the not-convertible message.
            if (string.IsNullOrEmpty(valeur))
            {
                return RetourAvecErreurHelper.Create<DateTime?>();
            }

            if (DateTime.TryParse(valeur, formatDate, DateTimeStyles.None, out var val))
            {
                return RetourAvecErreurHelper.Create<DateTime?>(val);
            }
            // A plain number is read as an OLE Automation date, so "45000" becomes a day counted
            // from 30 December 1899; out-of-range numbers fall through to the remaining formats.
            if (double.TryParse(valeur, out var aOADate))
            {
                try
                {
                    return RetourAvecErreurHelper.Create<DateTime?>(DateTime.FromOADate(aOADate));
                }
                catch (ArgumentException)
                {
                }
            }
            // These formats are tried last, with the invariant culture. So day-first text such as
            // "13/01/2024" still parses when formatDate reads dates month-first and rejects it.
            var infosFormat = new string[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss" };
            if (DateTime.TryParseExact(valeur, infosFormat, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out var val2))
            {
                return RetourAvecErreurHelper.Create<DateTime?>(val2);
            }

            // Unlike ToDecimal, the message quotes the trimmed text.
            return new RetourAvecErreur<DateTime?>(string.Format(Traduction.rs_LaValeurXNestPasConvertibleEnYE, valeur, Traduction.rs_DateTime));
        }

        #endregion Methods
    }
}
