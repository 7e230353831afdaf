/*
 * Returns the UTF-16 code of the first character of the argument's string form as an int, so "A"
 * gives 65. An empty string gives 0, and an argument for which n holds gives null.
 */
namespace DataAccess
{
internal class AsciiFunction : FunctionBase {
        public AsciiFunction() : base("ASCII", 11, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            string text = x.GetValueAsString(args[0], "\0");
            int result;
            if (text.Length <= 0)
                result = 0;
            else
                result = (int)text[0];
            return result;
        }
    }
}
