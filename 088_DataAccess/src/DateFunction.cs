/*
 * Truncates a value to its date. A DateTimeValue is used as it is, and anything else is converted;
 * any exception during conversion is swallowed, so the result becomes null. The value is then
 * rebuilt from its J, f and b parts and passed to ic with 1 before being returned.
 */
using System;

namespace DataAccess
{
internal class DateFunction : FunctionBase {
        public DateFunction() : base("DATE", 5, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            DateTimeValue date = null;
            if (args[0] is DateTimeValue) {
                date = (DateTimeValue)args[0];
            } else {
                try {
                    date = x.GetValueAsMIRORELDateTime(args[0], null);
                } catch (Exception) {
                }
            }
            if (date == null) {
                return null;
            }
            date = new DateTimeValue(date.J(), date.f(), date.b());
            date.ic(1);
            return date;
        }
    }
}
