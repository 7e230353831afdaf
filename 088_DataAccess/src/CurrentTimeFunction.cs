namespace DataAccess
{
internal class CurrentTimeFunction : FunctionBase {
        public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            DateTimeValue now = DateTimeValue.U();
            // With the UseMIRORELTime option, returns a time value. Otherwise it builds a tick count
            // in 100 ns units. For example, 01:02:03.004 gives 3600e7 + 120e7 + 3e7 + 4e4 ticks,
            // plus the jfs offset.
            if (this.U(functionEvaluationContext.GetConnection(), EvdeFen.Sql.DbOptions.UseMIRORELTime, false)) {
                return TimeValue.FromHmsSeconds(now.iH(), now.iP(), now.im(), now.iE());
            }
            DateTimeValue time = new DateTimeValue(now.iH() % 24L * 10000000L * 3600L + now.iP() * 10000000L * 60L + now.im() * 10000000L + now.iE() * 10000L + TypeNames.jfs, false);
            time.ic(2);
            return time;
        }
    }
}
