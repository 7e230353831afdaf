/*
 * Joins the string forms of all arguments in order, so 'a', 'b' gives 'ab'. If n holds for any
 * argument, the whole result is null and the parts already appended are discarded.
 */
using System.Linq;
using System.Text;

namespace DataAccess
{
internal class ConcatFunction : FunctionBase {
        public ConcatFunction() : base("CONCAT", 16, 1, -1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < args.Length; i++) {
                object obj = args[i];
                if (this.n(obj)) {
                    return null;
                }
                stringBuilder.Append(x.GetValueAsString(obj, ""));
            }
            return stringBuilder.ToString();
        }
    }
}
