/*
 * Computes the cotangent as cosine divided by sine.
 */
namespace ODataProvider
{
    internal class CotFunction : SqlFunctionBase
    {
        public CotFunction() : base("COT", 8, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            double angle = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0.0);
            // At angle 0, Math.Sin is 0 and the double division gives positive infinity rather
            // than throwing, so the quotient goes through ToFiniteOrNull.
            return ToFiniteOrNull(System.Math.Cos(angle) / System.Math.Sin(angle));
        }
    }
}
