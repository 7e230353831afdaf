/*
 * Implements FLOOR, which returns the largest whole number not above the argument, converted to
 * int.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class FloorFunction : SqlFunctionBase {
        public FloorFunction()
            : base("FLOOR", 11, 1, 1) {
        } // FloorFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            // A null argument gives null. Otherwise -2.5 floors to -3, and 2.9 to 2, before the
            // int conversion.
            double value = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0);
            return SqlFunctionBase.converter.GetValueAsInt(Math.Floor(value), 0);
        } // Evaluate
    } // FloorFunction
}
