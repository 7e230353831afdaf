using System;

namespace DataAccess
{
	/// <summary>
	/// The trace of the query engine's contexts that DataAccess.cs writes around each sub-query: K whether it is on (off,
	/// and nothing turns it on, as the rest of TraceLog), b a context entered, f a line in the current context, T the
	/// context left with its error or result (the schema and rows of the result shown for the context numbered
	/// traceDepth). The twin is 087's ExecModel (087_SqlFunctions/src/SqlFunctions/ExecModel.cs): tracing, TraceEnter,
	/// TraceLine, TraceExit, TraceSchema, TraceData, line for line.
	/// </summary>
	internal partial class TraceLog
	{
		public static bool K = false;
		public static int traceDepth = 0;
		private static int traceCounter = 0;
		private static int lastExitedContext = 0;
		private static ItemList2<object[]> traceStack = new ItemList2<object[]>();

		public static void b(string text)
		{
			if (!K)
			{
				return;
			}
			lock (traceStack)
			{
				traceCounter++;
				Console.Out.WriteLine(string.Format("<< Enter (IN) #{0} [{1}] >>", traceCounter, text));
				traceStack.Add(new object[] { text, traceCounter });
			}
		}

		public static void f(string text)
		{
			if (!K)
			{
				return;
			}
			lock (traceStack)
			{
				string context = traceStack.Count == 0 ? "" : "[Current context #" + (int)traceStack[traceStack.Count - 1][1] + "] ";
				Console.Out.WriteLine(context + text);
			}
		}

		/// <summary>Leaves the innermost context once: a second exit of the same context pops nothing more.</summary>
		public static void T(Exception error, EvdeFen.Sql.IResultSet result)
		{
			if (!K)
			{
				return;
			}
			object[] context;
			lock (traceStack)
			{
				if (traceStack.Count == 0)
				{
					return;
				}
				context = traceStack[traceStack.Count - 1];
				if (lastExitedContext == (int)context[1])
				{
					return;
				}
				lastExitedContext = (int)context[1];
				traceStack.RemoveAt(traceStack.Count - 1);
				if (error != null)
				{
					Console.Out.WriteLine(string.Format("<< Exception while Exit (OUT) and getting result of context #{0} [{1}] ({2})>> \n\t", context[1], context[0], error));
					return;
				}
				Console.Out.WriteLine(string.Format("<< Exit (OUT) and getting result of context#{0} [{1}] >> \n\t", context[1], context[0]));
				if ((int)context[1] != traceDepth)
				{
					return;
				}
			}
			EvdeFen.Sql.ColumnInfo[] metadata = result.GetMetadata();
			Console.Out.WriteLine("@@@@@@ Intermediate schema");
			string line = string.Format("#{0:d5} ", 0);
			for (int index = 0; index < metadata.Length; index++)
			{
				line = string.Format("{0}| {1}.{2} ", line, metadata[index].GetTableName() + "(" + metadata[index].GetTableAlias() + ")", metadata[index].GetColumnName() + "(" + metadata[index].GetColumnAlias() + ")");
			}
			Console.Out.WriteLine(line);
			Console.Out.WriteLine("@@@@@@ Intermediate data");
			int rowNumber = 0;
			while (result.Next())
			{
				string row = string.Format("#{0:d5} ", ++rowNumber);
				for (int index = 0; index < metadata.Length; index++)
				{
					object value = result.GetValue(index);
					row = string.Format("{0}|{1}", row, value == null ? "<NULL>" : value);
				}
				Console.Out.WriteLine(row);
			}
		}
	}
}
