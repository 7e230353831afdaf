/*
 * Takes the current moment from DateTimeValue.U and builds a new DateTimeValue from only the three
 * values returned by its J, f and b.
 */
namespace DataAccess
{
internal class CurrentDateFunction : FunctionBase {
        public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            DateTimeValue now = DateTimeValue.U();
            return new DateTimeValue(now.J(), now.f(), now.b());
        }
    }
}
