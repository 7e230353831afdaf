/*
 * Returns the last day of a month for EOMONTH and LAST_DAY, optionally after moving the start date
 * by a number of months. The date is read as a string and converted to a DateValue. It is then
 * moved forward one month more than asked, set to the first of that month and stepped back one
 * day.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal class EoMonthFunction : SqlFunctionBase {

        public EoMonthFunction() : base("EOMONTH", 5, 1, 2) { }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }

            var startDt = Converter.GetValueAsString(args[0], null);
            var addMon = "";
            if(args.Length > 1) {
                addMon = Converter.GetValueAsString(args[1], null);
            }

            DateValue endDate;
            var mon2Add = 0;

            if(startDt == null || startDt.Length <= 0) {
                throw ErrorMessages.CreateException("Function",
                                     ErrorMessages.FormatMessage("The value for start_date is not a valid date."));
            }

            try {

                endDate = Converter.GetValueAsMIRORELDateTime(startDt, new DateValue(0L));
            } catch(Exception) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for start_date is not a valid date."));
            }

            // A missing or empty second argument means zero months.
            if(addMon != null && addMon.Length > 0) {
                try {
                    mon2Add = Converter.GetValueAsInt(addMon, 0);
                } catch(Exception) {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for month_to_add must be an integer."));
                }
            }

            // Example: 2024-01-15 with 1 adds 2 months, reaching March 2024; 1 March minus one day
            // is 29 February 2024.
            endDate.AddMonths(mon2Add + 1);

            var lastDate = new DateValue(endDate.GetYear(), 
                endDate.GetMonth(), 1);
            lastDate.AddDays(-1);

            return lastDate;
        }
    }
}
