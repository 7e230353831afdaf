/*
 * Returns the value of DateTimeValue.U unchanged, whereas CURRENT_DATE rebuilds it from three of
 * its parts.
 */
namespace DataAccess
{
internal class CurrentTimestampFunction : FunctionBase {
        public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            return DateTimeValue.U();
        }
    }
}
