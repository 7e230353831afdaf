/*
 * Returns the last day of the month lying a given number of months from a start date, and serves
 * both EOMONTH and LAST_DAY. The start date is read as a string and then converted. The optional
 * month offset is read as an integer, and an empty offset means 0. A failure in either conversion
 * becomes a function error with its own message.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class EomonthFunction : SqlFunctionBase 
    {

        public EomonthFunction()
            : base("EOMONTH", 5, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);
            if (IsNullArgument(args[0]))
                return null;

            String date = converter.GetValueAsString(args[0], null);
            String diff = "";
            if (args.Length > 1)
                diff = converter.GetValueAsString(args[1], null);


            DateTimeParts dt;
            int monthDiff = 0;
            if (date == null || date.Length <= 0)
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value for start_date is not a valid date."));
            try
            {
                dt = converter.GetValueAsMIRORELDateTime(date, new DateTimeParts(0L));
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value for start_date is not a valid date."));
            }

            if (diff != null  && diff.Length > 0)
            {
                try
                {
                    monthDiff = converter.GetValueAsInt(diff, 0);
                }
                catch (Exception)
                {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value for month_to_add must be an integer."));
                }
            }

            // Going one month past the target and stepping back a day from that month's first
            // gives the target's last day. With offset 0, any day in March moves into April, and
            // April 1 minus one day is March 31.
            dt.AddMonths(monthDiff + 1);

            DateTimeParts dt2 = new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), 1);
            dt2.AddDays(-1);

            return dt2;

        }




    }
}
