namespace DataAccess
{
	// The date functions FormulaContext2 pre-evaluates beside CURRENT_TIMESTAMP/CURRENT_DATE/CURRENT_TIME, in the
	// shape of CurrentTimestampFunction; 087's twins are SysDateTimeFunction, SysUtcDateTimeFunction (10.cs),
	// GetDateFunction and GetUtcDateFunction, which FormulaContext's twin (SqlFunctions.FormulaContextAndLoggers.cs) pre-evaluates the same way.

	// SYSDATETIME: the same value as CURRENT_TIMESTAMP (087's SysDateTimeFunction).
	internal class SysDateTimeFunction : FunctionBase {
		public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
			this.f(args);
			return new CurrentTimestampFunction().Evaluate(functionEvaluationContext, args);
		}
	}

	// SYSUTCDATETIME: the current time in UTC (087's SysUtcDateTimeFunction: DateValue.Now().ToUtc()).
	internal class SysUtcDateTimeFunction : FunctionBase {
		public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
			this.f(args);
			return DateTimeValue.U().ToUtc();
		}
	}

	// GETDATE: the same value as CURRENT_TIMESTAMP (087's GetDateFunction).
	internal class GetDateFunction : FunctionBase {
		public GetDateFunction() : base("GETDATE", 6, 0, 0) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
			this.f(args);
			return new CurrentTimestampFunction().Evaluate(functionEvaluationContext, args);
		}
	}

	// GETUTCDATE: a given date in UTC, else the current time in UTC (087's GetUtcDateFunction, base("GETUTCDATE", 6, 0, 1)).
	internal class GetUtcDateFunction : FunctionBase {
		public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 1) {
		}
		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
			this.f(args);
			if (args == null || args.Length == 0) {
				return new SysUtcDateTimeFunction().Evaluate(functionEvaluationContext, args);
			}
			DateTimeValue date = null;
			if (args[0] is string) {
				try {
					date = DateTimeValue.Parse((string) args[0]);
				}
				catch (System.Exception) {
				}
			}
			else if (args[0] is DateTimeValue) {
				date = (DateTimeValue) args[0];
			}
			return date == null ? null : date.ToUtc();
		}
	}
}
