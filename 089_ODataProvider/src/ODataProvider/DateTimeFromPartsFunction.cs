/*
 * Builds a date and time from seven numeric parts, down to milliseconds. Each part is converted in
 * its own try block, so a conversion exception is reported with a message naming that part. Once
 * all seven are read, they are range-checked in argument order and passed to the DateTimeParts
 * constructor. Null arguments get no special case here and go straight to the converter with 0 as
 * fallback.
 */
using System;

namespace ODataProvider
{
    internal class DateTimeFromPartsFunction : SqlFunctionBase
    {
        public DateTimeFromPartsFunction() : base("DATETIMEFROMPARTS", 6, 7, 7)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            int year;
            try
            {
                // The original exception is dropped and replaced with a part-specific message;
                // this pattern repeats for all seven arguments.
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
            int millisecond;
            try
            {
                millisecond = SqlFunctionBase.converter.GetValueAsInt(args[6], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Milliseconds are not a valid value."), new object[0]);
            }
            // Validation starts only after every argument has converted. So a bad month together
            // with an unreadable second reports the second first.
            if (year < 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Year is not a valid value."), new object[0]);
            }
            if (month < 1 || month > 12)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Month is not a valid value."), new object[0]);
            }
            // Day accepts 1 through 31 for every month here.
            if (day < 1 || day > 31)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Day is not a valid value."), new object[0]);
            }
            // Hours run 0-23, and minutes and seconds run 0-59, so a seconds value of 60 is
            // rejected.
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
            // Milliseconds must lie in 0 through 999. Unlike DATETIME2FROMPARTS there is no
            // precision argument, so 5 means 5 ms, not half a second.
            if (millisecond < 0 || millisecond > 999)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Milliseconds are not a valid value."), new object[0]);
            }
            // The seven values reach DateTimeParts only here, so a day such as February 30 is
            // handed to the constructor unchanged.
            return new DateTimeParts(year, month, day, hour, minute, second, millisecond);
        }
    }
}
