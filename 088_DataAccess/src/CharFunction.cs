/*
 * Turns an integer code into a one-character string, so CHAR(65) returns "A". Codes outside 0 to
 * 255 yield null, including the -1 conversion fallback, and so does an argument for which n holds.
 */
namespace DataAccess
{
internal class CharFunction : FunctionBase {
        public CharFunction() : base("CHAR", 16, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            int valueAsInt = x.GetValueAsInt(args[0], -1);
            if (valueAsInt < 0 || valueAsInt > 255) {
                return null;
            }
            return ((char)valueAsInt).ToString();
        }
    }
}
