/*
 * Returns the day of the month of its one argument for DAY, or null when that argument is null;
 * other input is read with the converter, given a new DateValue() as its second argument.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DayFunction2 : SqlFunctionBase {

        public DayFunction2() : base("DAY", 11, 1, 
            1) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }
            return Converter.GetValueAsMIRORELDateTime(args[0], new DateValue()).GetDay();
        }
    }
}
