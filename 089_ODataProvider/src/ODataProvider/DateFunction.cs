/*
 * Reduces a value to its date portion. A DateTimeParts argument is used directly and anything else
 * is converted; the result is rebuilt from year, month and day and set to kind 1.
 */
using System;

namespace ODataProvider
{
    internal class DateFunction : SqlFunctionBase
    {
        public DateFunction() : base("DATE", 5, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParts dateTime = null;
            if (args[0] is DateTimeParts)
            {
                dateTime = (DateTimeParts)args[0];
            }
            else
            {
                // Conversion exceptions are swallowed, so input that cannot be read as a date
                // returns null instead of failing the query.
                try
                {
                    dateTime = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[0], null);
                }
                catch (Exception)
                {
                }
            }
            if (dateTime == null)
            {
                return null;
            }
            dateTime = new DateTimeParts(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
            dateTime.SetKind(1);
            return dateTime;
        }
    }
}
