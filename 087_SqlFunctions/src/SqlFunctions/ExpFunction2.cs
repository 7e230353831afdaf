/*
 * Raises e to the power of its one argument for EXP, returning null for a null argument.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class ExpFunction2 : SqlFunctionBase {

        public ExpFunction2() : base("EXP", 
            8, 1, 
            1) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }

            // The argument is read as a float, so only float precision of the input reaches
            // Math.Pow, which returns a double.
            float value = Converter.GetValueAsFloat(args[0], 1.0f);
            return Math.Pow(Math.E, value);
        }
    }
}
