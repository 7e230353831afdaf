/*
 * Multiplies its one numeric argument by a fixed factor for DEGREES, returning null for null and a
 * double otherwise.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DegreesFunction2 : SqlFunctionBase {

        public DegreesFunction2() : base("DEGREES", 8, 1, 
            1) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }

            // The converter reads the argument, with 0.0 as its second argument.
            double val = Converter.GetValueAsDouble(args[0], 0.0);
            return (val * 57.29577951308232);
        }
    }
}
