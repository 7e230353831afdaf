/*
 * Returns the length of a string argument in UTF-16 chars. Any other value, including null, is
 * handed with the same context to a new OctetLengthFunction, whose result is returned as it comes.
 */
namespace DataAccess
{
internal class CharLengthFunction : FunctionBase {
        public CharLengthFunction() : base("CHAR_LENGTH", 11, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (args[0] is string) {
                return ((string)args[0]).Length;
            }
            return new OctetLengthFunction().Evaluate(functionEvaluationContext, args);
        }
    }
}
