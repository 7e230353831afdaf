/*
 * Turns a numeric code into a one-character string. A null argument gives null, codes 0 through
 * 255 become that char, and any other value gives null, including the converter's fallback of -1.
 */
namespace ODataProvider
{
    internal class CharFunction : SqlFunctionBase
    {
        public CharFunction() : base("CHAR", 16, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            int code = SqlFunctionBase.converter.GetValueAsInt(args[0], -1);
            if (code >= 0 && code <= 255)
            {
                return ((char)code).ToString() ?? "";
            }
            return null;
        }
    }
}
