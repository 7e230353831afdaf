/*
 * Returns e raised to its argument as a double via Math.Pow, after reading the argument as a
 * float; a null argument gives null.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class ExpFunction : SqlFunctionBase
    {


        public ExpFunction()
            : base("EXP", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;

            float f = converter.GetValueAsFloat(args[0], 1);
            return Math.Pow(Math.E, f);
        }

    }

}
