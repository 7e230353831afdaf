/*
 * Builds a date and time from year, month, day, hour, minute, second, a fraction and the
 * fraction's precision. Each argument is converted in its own try block, so a failing conversion
 * reports which part was bad. Range checks follow only after the fraction has been fitted to the
 * requested precision. The fraction then adds whole milliseconds on top of the assembled seconds.
 */
using System;

namespace ODataProvider
{
    internal class DateTime2FromPartsFunction : SqlFunctionBase
    {
        public DateTime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            int year;
            // Any exception from conversion is replaced by a message naming this part; a value the
            // converter maps to its fallback 0 instead passes on to the range checks.
            try
            {
                year = SqlFunctionBase.converter.GetValueAsInt(args[0], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Year is not a valid value."), new object[0]);
            }
            int month;
            try
            {
                month = SqlFunctionBase.converter.GetValueAsInt(args[1], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Month is not a valid value."), new object[0]);
            }
            int day;
            try
            {
                day = SqlFunctionBase.converter.GetValueAsInt(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Day is not a valid value."), new object[0]);
            }
            int hour;
            try
            {
                hour = SqlFunctionBase.converter.GetValueAsInt(args[3], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Hour is not a valid value."), new object[0]);
            }
            int minute;
            try
            {
                minute = SqlFunctionBase.converter.GetValueAsInt(args[4], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Minutes is not a valid value."), new object[0]);
            }
            int second;
            try
            {
                second = SqlFunctionBase.converter.GetValueAsInt(args[5], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Seconds is not a valid value."), new object[0]);
            }
            int fraction;
            try
            {
                fraction = SqlFunctionBase.converter.GetValueAsInt(args[6], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Fraction is not valid."), new object[0]);
            }
            int precision;
            try
            {
                precision = SqlFunctionBase.converter.GetValueAsInt(args[7], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Precision parameter is not valid."), new object[0]);
            }
            // Only a negative precision is rejected; there is no upper bound, so a large precision
            // pads many zeros.
            if (precision < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Precision parameter is not valid."), new object[0]);
            }
            // The fraction's decimal digits are fitted to exactly precision characters. Fraction 5
            // at precision 3 pads to "500", fraction 12345 at precision 2 is cut to "12", and
            // precision 0 empties it.
            string fractionText = string.Concat(fraction);
            if (precision > fractionText.Length)
            {
                for (int i = precision - fractionText.Length; i > 0; i--)
                {
                    fractionText += "0";
                }
            }
            else if (precision <= 0)
            {
                fractionText = "";
            }
            else
            {
                fractionText = StringUtil2.Substring(fractionText, 0, precision);
            }
            // If converting the fitted text throws, the exception is discarded and fractionValue
            // stays 0.
            long fractionValue = 0L;
            try
            {
                fractionValue = SqlFunctionBase.converter.GetValueAsInt(fractionText, 0);
            }
            catch (Exception)
            {
            }
            // Range checks run in the order year, month, day, hour, minute, second, fraction, so
            // the first failing part decides the message.
            if (year < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Year is not a valid value."), new object[0]);
            }
            if (month < 1 || month > 12)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Month is not a valid value."), new object[0]);
            }
            // Day is checked against 1 through 31 regardless of month.
            if (day < 1 || day > 31)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Day is not a valid value."), new object[0]);
            }
            if (hour < 0 || hour > 23)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Hour is not a valid value."), new object[0]);
            }
            if (minute < 0 || minute > 59)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Minutes is not a valid value."), new object[0]);
            }
            if (second < 0 || second > 59)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Seconds is not a valid value."), new object[0]);
            }
            // A negative fraction keeps its sign through the padding: -5 at precision 3 becomes
            // "-50", converts to -50 and fails here.
            if (fractionValue < 0L)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Fraction is not valid."), new object[0]);
            }
            // The fraction is added afterwards as whole milliseconds. 500 at precision 3 gives 500
            // * 1000 / 1000 = 500 ms, 12 at precision 2 gives 120 ms, and 1234 at precision 4
            // gives 123.4, cut to 123 by the long cast.
            DateTimeParts result = new DateTimeParts(year, month, day, hour, minute, second);
            // The scaled fraction value is converted from the given precision to milliseconds.
            result.AddMilliseconds((long)(fractionValue * 1000.0 / Math.Pow(10, precision)));
            return result;
        }
    }
}
