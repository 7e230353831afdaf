/*
 * Serves DAYOFMONTH by forwarding every call to a DayFunction2 it owns, so its argument checks,
 * null handling and results match DAY.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DayOfMonthFunction : SqlFunctionBase {
        DayFunction2 dayFunction;
        public DayOfMonthFunction() : base("DAYOFMONTH", 
            11, 1, 1) {
            dayFunction = new DayFunction2();
        }
        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            return dayFunction.Evaluate(context, args);
        }
    }
}
