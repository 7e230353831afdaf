/*
 * Collects parsed CSV values into rows: ResolveAlias appends each value to the current row, and
 * ClearAliases ends that row. The first row becomes the column header on the context's row writer.
 * Later rows are buffered and passed to the writer in batches, with EmitRow called after each row
 * is added.
 */
namespace ODataProvider {
internal class CsvRecordHandler : IAliasResolver {
public static int ModeRaw = 0, ModeSplit = 1, ModeReplace = 2;
private IStreamContext context;
private System.Exception error; private ItemList<object> currentRow;
private ItemList<ItemList<object>> pendingRows; private ArgumentList columns;
private string delimiter; private int mode, batchSize;
private bool includeEmptyRows, headerRead;
public void ResolveAlias(string value) {
if (!this.headerRead) {
currentRow.Add(value);
}
else {
if (mode == ModeRaw) {
currentRow.Add(value);
}
else if (mode == ModeSplit) {
currentRow.Add(StringUtil.Join(StringUtil.Split(value, delimiter)));
}
else if (mode == ModeReplace) {
// With delimiter ";", the value "a;b" is stored as "a,b".
currentRow.Add(value.Replace(delimiter, ","));
}
}
}
public void ClearAliases() {
try {
if (!this.headerRead) {
columns = new ArgumentList();
for (int i = 0; i < currentRow.Size(); i++) {
columns.Set(currentRow.GetAt(i), i);
}
context.GetRowWriter().SetHasHeader(true);
context.GetRowWriter().SetColumns(columns);
this.headerRead = true;
}
else if (currentRow.Size() > 0 || includeEmptyRows) {
pendingRows.Add(currentRow);
if (pendingRows.Size() == batchSize) {
FlushRows();
}
}
currentRow = new ItemList<object>();
} catch (System.Exception ex) {
// The failure is not rethrown; it is kept in the error field as a ConnectorException.
error = new ConnectorException("CSVHandler", StringUtil.GetMessage(ex));
}
}
private void FlushRows() {
for (int i = 0; i < pendingRows.Size(); i++) {
context.GetRowWriter().AddRow(pendingRows.GetAt(i));
context.EmitRow();
}
pendingRows = new ItemList<ItemList<object>>();
}
}
}
