/*
 * Exposes ATAN2 as a second name for ATN2. It builds one Atn2Function in its constructor and hands
 * it every call, with the context and arguments unchanged.
 */
namespace DataAccess
{
internal class Atan2Function : FunctionBase {
        private Atn2Function atn2;
        public Atan2Function() : base("ATAN2", 8, 2, 2) {
            this.atn2 = new Atn2Function();
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            return this.atn2.Evaluate(functionEvaluationContext, args);
        }
    }
}
