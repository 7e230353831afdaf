namespace DataAccess
{
	internal partial class DataAccessBase3
	{
		// SlicedResultSet traces the pushed parameters as DataAccess.cs does through TraceLog.a (089's twin DebugLog.WriteParameters).
		public static void a(EvdeFen.Sql.QueryParameterCollection parameters, string label) { TraceLog.a(parameters, label); }

		// JoinCursorBase's "Joining:" page-size trace; 087's twin JoinCursor prints it under ExecModel.traceFlagP, off like the rest of the trace.
		public static bool F = false;

		// SqlHelpers skips criteria propagation under it; 087's twin CriteriaPropagator skips it under ExecModel.traceAll, off.
		public static bool DisableCriteriaPropagation = false;
	}
}
