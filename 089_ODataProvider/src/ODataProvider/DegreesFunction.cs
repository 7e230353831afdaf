/*
 * Converts radians to degrees by multiplying by 180/π, written out as 57.29577951308232; a null
 * argument gives null.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class DegreesFunction : SqlFunctionBase
    {


        public DegreesFunction()
            : base("DEGREES", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;

            return converter.GetValueAsDouble(args[0], 0) * 57.29577951308232;

        }

    }

}
