/*
 * Builds a DateValue for DATETIME2FROMPARTS from year through seconds, plus a fraction and a
 * precision. The six date and time parts go straight to the constructor. The fraction is turned
 * into text, fitted to the precision, read back as a number and added as milliseconds scaled by
 * ten to the power of the precision. Any of the eight arguments that fails conversion gives an
 * error naming it.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class Datetime2FromPartsFunction : SqlFunctionBase {

        public Datetime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            ValidateArgCount(args);

            int yearVal;
            try { yearVal = Converter.GetValueAsInt(args[0], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Year is not a valid value.")); }

            int monthVal;
            try { monthVal = Converter.GetValueAsInt(args[1], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value.")); }

            int dayVal;
            try { dayVal = Converter.GetValueAsInt(args[2], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Day is not a valid value.")); }

            int hourVal;
            try { hourVal = Converter.GetValueAsInt(args[3], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value.")); }

            int minuteVal;
            try { minuteVal = Converter.GetValueAsInt(args[4], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value.")); }

            int secondsVal;
            try { secondsVal = Converter.GetValueAsInt(args[5], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Seconds is not a valid value.")); }

            int fractionVal;
            try { fractionVal = Converter.GetValueAsInt(args[6], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Fraction is not valid.")); }

            int precisionVal;
            try { precisionVal = Converter.GetValueAsInt(args[7], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Precision parameter is not valid.")); }

            var dateTime = new DateValue(yearVal, monthVal, dayVal, hourVal, minuteVal, secondsVal);

            // When precision exceeds the digit count, the fraction text gets trailing zeros up to
            // precision digits. Precision zero or less clears it. Otherwise it is passed to
            // StringHelper.e with 0 and precisionVal. Example: fraction 5 with precision 3 gives
            // "500".
            var fraction = (fractionVal + "");
            if(precisionVal > fraction.Length) {
                for(int i = precisionVal - fraction.Length; i > 0; i--) {
                    fraction = (fraction + "0");
                }

            } else if(precisionVal <= 0) {
                fraction = ("");
            } else {
                fraction = StringHelper.e(fraction, 0, precisionVal);
            }

            // If the text does not convert, fractionNanos stays 0 and nothing is added.
            long fractionNanos = 0;
            try {

                fractionNanos = Converter.GetValueAsInt(fraction, 0);
            } catch(Exception) {
            }

            // Scaled to milliseconds: "500" with precision 3 gives 500*1000/10^3 = 500, and
            // fraction 25 with precision 2 gives 25*1000/100 = 250. The cast to long drops any
            // fractional millisecond.
            dateTime.AddMilliseconds((long)(fractionNanos * 1000.0 / Math.Pow(10, precisionVal)));
            return dateTime;
        }
    }
}
