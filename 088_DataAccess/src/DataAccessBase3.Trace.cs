namespace DataAccess
{
	/// <summary>
	/// The join engine's data access over another (TableFunctionAccess and ExtraInfoFormatter wrap one; 087's twin is
	/// ExecModel, 087_SqlFunctions/src/SqlFunctions/ExecModel.cs). This file holds its trace (the data access itself: DataAccessBase3.cs): the statics that the
	/// engine's files read around each context (K/TraceEnabled/IsTraceEnabled whether it is on, b/Trace a context entered,
	/// f a line, T/TraceResult the context left with its error or result), which are 087's ExecModel.tracing, TraceEnter,
	/// TraceLine and TraceExit. DataAccess.cs writes the same trace through TraceLog, so these are TraceLog's.
	/// </summary>
	internal partial class DataAccessBase3
	{
		public static bool K { get { return TraceLog.K; } }

		public static bool TraceEnabled { get { return TraceLog.K; } }

		public static bool IsTraceEnabled { get { return TraceLog.K; } }

		public static void b(string text) { TraceLog.b(text); }

		public static void Trace(string text) { TraceLog.b(text); }

		public static void f(string text) { TraceLog.f(text); }

		public static void T(System.Exception error, EvdeFen.Sql.IResultSet result) { TraceLog.T(error, result); }

		public static void TraceResult(System.Exception error, EvdeFen.Sql.IResultSet result) { TraceLog.T(error, result); }
	}
}
