using System.Collections;
using System.Runtime.CompilerServices;

// CsvRecordHandler's rows, like its twin 088's CsvRecordHandler and CsvResultSink (same calls on the context's row sink):
// the header's columns (name to position) are kept, each row puts its values into the context's output item under the
// column names, which the context's EmitRow then pushes. One writer per context.
namespace ODataProvider {
    internal sealed class CsvRowWriter {
        private static readonly ConditionalWeakTable<IStreamContext, CsvRowWriter> writers = new ConditionalWeakTable<IStreamContext, CsvRowWriter>();
        private readonly IStreamContext context;
        private ArgumentList columns = new ArgumentList();
        private bool hasHeader;

        private CsvRowWriter(IStreamContext context) { this.context = context; }

        public static CsvRowWriter For(IStreamContext context) { return writers.GetValue(context, c => new CsvRowWriter(c)); }

        // 088's CsvResultSink.SetHasHeader
        public void SetHasHeader(bool value) { hasHeader = value; }

        // 088's CsvResultSink.SetColumns
        public void SetColumns(ArgumentList value) { columns = value ?? new ArgumentList(); }

        // 088's CsvResultSink.AddRow
        public void AddRow(ItemList<object> row) {
            foreach (DictionaryEntry column in (Hashtable)columns) {
                int position = (int)column.Value;
                if (position < row.Count) {
                    object value = row[position];
                    context.SetOutput(column.Key.ToString(), value == null ? null : value.ToString());
                }
            }
        }
    }

    internal static class StreamContextRowWriter {
        // 088's CacheContextResultSink.GetResultSink: the context's CSV row writer
        public static CsvRowWriter GetRowWriter(this IStreamContext context) { return CsvRowWriter.For(context); }
    }

    public static partial class StringUtil {
        // 088's StringUtil.ToList (CsvRecordHandler's split values as a list)
        public static ItemList<string> Join(string[] items) { ItemList<string> list = new ItemList<string>(); list.AddRange(items); return list; }
    }
}
