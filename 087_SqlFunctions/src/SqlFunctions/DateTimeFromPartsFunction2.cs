/*
 * Builds a DateValue from seven integer parts, year through milliseconds, for DATETIMEFROMPARTS.
 * The shared Converter reads each argument in order. The first conversion that throws is replaced
 * by an error naming that part, so later parts are not examined.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DateTimeFromPartsFunction2 : SqlFunctionBase {

        /// <summary>
        /// Exactly seven arguments; the equal-bounds check in ValidateArgCount throws for any other
        /// count.
        /// </summary>
        public DateTimeFromPartsFunction2() : base("DATETIMEFROMPARTS", 
            6, 
            7, 
            7) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            int yearVal;
            // Each try only catches input that cannot be converted. No range check is made here,
            // so a value such as month 13 reaches the DateValue constructor as it is.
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

            int millisecondsVal;
            try { millisecondsVal = Converter.GetValueAsInt(args[6], 0); } catch(Exception) { throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Milliseconds are not a valid value.")); }

            return new DateValue(yearVal, monthVal, dayVal, hourVal, minuteVal, secondsVal, millisecondsVal);
        }
    }
}
