/*
 * Returns the cosine of the argument, read as a double in radians as Math.Cos expects; a null
 * argument yields null instead of a number.
 */
namespace ODataProvider
{
    internal class CosFunction : SqlFunctionBase
    {
        public CosFunction() : base("COS", 8, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            return System.Math.Cos(SqlFunctionBase.converter.GetValueAsDouble(args[0], 0.0));
        }
    }
}
