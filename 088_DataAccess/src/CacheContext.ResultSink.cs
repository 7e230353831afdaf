using System.Collections;
using System.Runtime.CompilerServices;

namespace DataAccess
{
	/// <summary>
	/// CsvRecordHandler's rows (089's twin CsvRecordHandler has the same calls on its context's row writer; the callers settle it):
	/// the header's columns (name to position) are kept, and each row puts its values into the context's output item under the
	/// column names, which the context's FlushResults then pushes. One sink per context.
	/// </summary>
	internal sealed class CsvResultSink
	{
		private static readonly ConditionalWeakTable<CacheContext, CsvResultSink> sinks = new ConditionalWeakTable<CacheContext, CsvResultSink>();

		private readonly CacheContext context;
		private ColumnIndex columns = new ColumnIndex();
		private bool hasHeader;

		private CsvResultSink(CacheContext context) { this.context = context; }

		public static CsvResultSink For(CacheContext context) { return sinks.GetValue(context, c => new CsvResultSink(c)); }

		public void SetHasHeader(bool value) { hasHeader = value; }

		public bool HasHeader() { return hasHeader; }

		public void SetColumns(ColumnIndex value) { columns = value ?? new ColumnIndex(); }

		public void AddRow(ItemList<object> row)
		{
			foreach (DictionaryEntry column in (Hashtable)columns)
			{
				int position = (int)column.Value;
				if (position < row.Count)
				{
					object value = row[position];
					context.SetOutput(column.Key.ToString(), value == null ? null : value.ToString());
				}
			}
		}
	}

	internal static class CacheContextResultSink
	{
		// CsvRecordHandler.FlushRows/ResumeIdle: the context's CSV row sink.
		public static CsvResultSink GetResultSink(this CacheContext context) { return CsvResultSink.For(context); }
	}
}
