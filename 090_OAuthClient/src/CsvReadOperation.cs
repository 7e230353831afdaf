/*
 * Reads delimited or fixed-width text from a storage source and pushes each record as a row item
 * on the context. Exec wraps the run, GetRowSourceName builds Settings and a parser, then
 * ProcessInput lets storage stream characters through WriteChars into that parser, which was
 * created with this object as its sink. SinkMessage takes one field value at a time and
 * ClearMessages closes a record. The first kept record fixes the column map, and later records
 * fill a values list sized to it. Row errors are kept in Error and rethrown as code 300 once all
 * input is consumed.
 */
using System;
using System.Collections;
using System.IO;
using EvdeFen.Sql;
using System.Data.CData.REST;
using MelmeTro;

namespace OAuthClient {
internal class CsvReadOperation : MelmeTro.MIRORELOperation, OAuthClient.IMessageSink, OAuthClient.ICharWriter, OAuthClient.IRowSource {

protected internal MelmeTro.MIRORELContext Context;

protected internal OAuthClient.IConnection Connection;

protected internal EvdeFen.Sql.ILogger Logger;

protected internal OAuthClient.ITextWriter Parser;

protected internal bool IsDone;

protected internal System.Exception Error;

protected internal OAuthClient.CsvSettings Settings;

private int rowsNextIndex = -1;

private int rowNumberIndex = -1;

private int resourceUriIndex = -1;

private int expectedColumnCount = -1;

private int loggedBytes;

private int columnIndex;

private int rowCount;

private int lineCount;

private OAuthClient.ItemList2 values;

private OAuthClient.CsvReadOperation.ColumnMap2 columns;

private bool isFirstRow;

private string[] inputColumnNames;

private bool[] numericColumns;

private bool skipNextRow;

private bool hasValue;

private OAuthClient.StorageBase storage;

private int fieldCount;

/// <summary>
/// Stores the context, fetches the "connection" object and its logger, then runs GetRowSourceName
/// through RetryingRequestExecutor with this object passed in.
/// </summary>
public void Exec(MelmeTro.MIRORELContext context) {
Context = context;
Connection = (OAuthClient.IConnection)(object)Context.GetObject("connection");
Logger = Connection.GetLogger();
try {
// Unexpected exceptions are wrapped as MIRORELException code 500; MIRORELExceptions pass through
// unchanged.
new OAuthClient.RetryingRequestExecutor(Connection, this).GetRowSourceName();
} catch (MelmeTro.MIRORELException) {
throw;
} catch (System.Exception ex) {
throw new MelmeTro.MIRORELException("500", OAuthClient.StringUtil2.GetErrorMessage(ex));
}
}

/// <summary>
/// Order matters: Initialize must create Settings and Parser before ProcessInput streams data, and
/// PushEmptyRow reads the rowCount and column map that parsing left behind.
/// </summary>
public void GetRowSourceName() {
Initialize();
this.ProcessInput();
PushEmptyRow();
if (Error!=null) {
throw new MelmeTro.MIRORELException("300", OAuthClient.StringUtil2.GetErrorMessage(Error));
}
}

public OAuthClient.ItemList<MelmeTro.MIRORELItem> GetRowSourceItems() {
return null;
}

protected internal void ProcessInput() {
MelmeTro.MIRORELItem input = Context.GetInputItem();
OAuthClient.ConnectionContext connectionContext = new OAuthClient.ConnectionContext(Context, input);
connectionContext.SetCache(Parser);
storage = OAuthClient.ConnectionFactory.GetInstance().CreateStorage(connectionContext);
OAuthClient.HeaderCollection extraInfo = (OAuthClient.HeaderCollection)(object)Context.GetObject("StorageExtraInfo");
OAuthClient.StorageItem storageItem = new OAuthClient.StorageItem(connectionContext.GetConnectionType(), connectionContext.GetPath(), extraInfo);
// Storage is closed even when Process throws, but MarkFinished only runs after a successful
// Process.
try {
storage.Process(storageItem);
} finally {
storage.Close();
}
MarkFinished();
}

/// <summary>
/// Parser close failures are swallowed so that Close can call this again after ProcessInput already
/// has.
/// </summary>
protected internal virtual void MarkFinished() {
if (Parser!=null) {
try {
Parser.CloseText();
} catch (System.Exception) {
}
}
IsDone = true;
}

/// <summary>
/// Null detection is tried in order: an empty value with PushEmptyValuesAsNull, then the text
/// "null" ignoring case with PushNullTextAsNull, then membership in the comma-split NullValues
/// list. fieldCount and hasValue are updated first because ClearMessages relies on them even for
/// null fields.
/// </summary>
public void SinkMessage(string value) {
this.fieldCount++;
hasValue = true;
bool isNull;
if (Settings.PushEmptyValuesAsNull && value.Length == 0) {
isNull = true;
} else if (Settings.PushNullTextAsNull && OAuthClient.StringUtil2.EqualsIgnoreCase(value, "null")) {
isNull = true;
} else if (!OAuthClient.StringUtil2.IsNullOrEmpty(Settings.NullValues)) {
isNull = OAuthClient.StringUtil2.ContainsIgnoreCase(OAuthClient.StringUtil2.Split(Settings.NullValues, ","), value);
} else {
isNull = false;
}
// On the first record, values is appended to and grows to the record's width. Nulls are applied
// there only without a header, so header names stay as text.
if (isFirstRow) {
if (!Settings.HasHeader&isNull) {
value = null;
}
values.Add((object)value);
return;
}
if (isNull) {
value = null;
}
// Later records are written by position. Fields beyond the current values size are ignored.
if (this.columnIndex < values.GetSize()) {
values.SetValue((object)CleanNumeric(value), this.columnIndex);
this.columnIndex++;
}
}

/// <summary>
/// isComplete is taken before fieldCount is reset. For example, with expectedColumnCount 5 and
/// IgnoreIncompleteRows on, a 4-field record is neither counted nor pushed. With IgnoreBlankRows, a
/// record that delivered no fields returns before lineCount advances.
/// </summary>
public void ClearMessages() {
bool isComplete = this.expectedColumnCount == -1||!Settings.IgnoreIncompleteRows||this.fieldCount == this.expectedColumnCount;
this.fieldCount = 0;
if (Settings.IgnoreBlankRows && !hasValue) {
return;
}
hasValue = false;
this.columnIndex = 0;
lineCount++;
// Storage is stopped once rowCount reaches Limit plus SkipTop. A Limit of -1 means no limit, and
// pushing itself is also capped at Limit further down.
if (Settings.Limit != -1&&rowCount >= Settings.Limit+Settings.SkipTop) {
IsDone = true;
storage.Stop();
return;
}
// lineCount counts non-blank records, so with SkipTop 2 the first two records are dropped and the
// third is the one offered to ProcessHeader.
if (Settings.SkipTop != 0&&lineCount <= Settings.SkipTop) {
values.Clear();
return;
}
// ProcessHeader clears isFirstRow, so it is captured first. When the first record turns out to be
// data, its fields were collected without numeric cleaning, so they are cleaned here by position.
bool wasFirstRow = isFirstRow;
try {
if (ProcessHeader()) {
return;
}
} catch (MelmeTro.MIRORELException ex) {
Error = ex;
return;
}
if (wasFirstRow) {
for (this.columnIndex = 0; this.columnIndex < values.GetSize(); this.columnIndex++) {
values.SetValue((object)CleanNumeric((string)values.GetValue(this.columnIndex)), this.columnIndex);
}
this.columnIndex = 0;
}
// skipNextRow swallows exactly one record, which is the header row when names come from elsewhere.
// A new list sized to the column map is allocated for the next record instead of clearing the one
// just passed to SetValues.
if (!this.skipNextRow && (Settings.Limit == -1||rowCount < Settings.Limit)) {
try {
if (isComplete) {
rowCount++;
PushRow();
}
} catch (System.Exception ex) {
Error = ex;
}
values = new OAuthClient.ItemList2(columns.Count());
values.SetSize(columns.Count());
return;
}
this.skipNextRow = false;
}

public string Info() {
return null;
}

public virtual void Close() {
MarkFinished();
}

/// <summary>
/// Forwards each character chunk to the parser, then logs it when verbosity allows.
/// </summary>
public void WriteChars(char[] buffer, int offset, int count) {
Parser.WriteCharRange(buffer, offset, count);
LogBuffer(buffer, offset, count);
}

/// <summary>
/// FixedLength selects FixedWidthParser, with widths taken from each schema column's "columnsize"
/// (a missing value becomes 0). Otherwise CsvParser is configured with the quote, escape, comment
/// and cell-length options. Input "colname" and "datatype" pairs are read here, and datatype
/// "decimal" marks a position for CleanNumeric. A TypeDetectionScheme of ColumnCount sets the
/// expected field count from the ColumnCount option, default 10.
/// </summary>
private void Initialize() {
Settings = OAuthClient.CsvSettings.Create(Context, Context.GetInputItem(), Connection.GetStateStore());
int count;
if (Settings.FixedLength) {
OAuthClient.ItemList<MelmeTro.MIRORELItem> schemaColumns = Settings.Schema.GetColumns();
int[] sizes = new int[schemaColumns.GetCount()];
for (int i = 0; i < schemaColumns.GetCount(); i++) {
sizes[i] = OAuthClient.StringUtil2.ToInt(schemaColumns.GetAt(i).GetAttr("columnsize"), 0);
}
Parser = new OAuthClient.FixedWidthParser(this, sizes, Settings.TrimSpaces);
} else {
Parser = new OAuthClient.CsvParser((OAuthClient.IMessageSink)this, Settings.Delimiter, Settings.TrimSpaces, Settings.RowDelimiter);
((OAuthClient.CsvParser)(object)Parser).SetQuoteChar(Settings.QuoteCharacter);
((OAuthClient.CsvParser)(object)Parser).SetEscapeChar(Settings.QuoteEscapeCharacter);
((OAuthClient.CsvParser)(object)Parser).SetAllowComments(Settings.SkipHeaderComments);
((OAuthClient.CsvParser)(object)Parser).SetFieldLimit(Settings.MaxCellLength);
}
loggedBytes = 0;
columns = new OAuthClient.CsvReadOperation.ColumnMap2();
values = new OAuthClient.ItemList2();
isFirstRow = true;
hasValue = false;
count = Context.GetInputCount("colname");
inputColumnNames = new string[count];
this.numericColumns = new bool[count];
for (int i = 0; i < count; i++) {
inputColumnNames[i] = Context.GetInput("colname", i);
string dataType = Context.GetInput("datatype", i);
if (!OAuthClient.StringUtil2.IsNullOrEmpty(dataType)&&OAuthClient.StringUtil2.EqualsIgnoreCase(dataType, "decimal")) {
this.numericColumns[i] = true;
}
}
if (OAuthClient.StringUtil2.EqualsIgnoreCase(Connection.GetConnectionProperty("TypeDetectionScheme"), "ColumnCount")) {
this.expectedColumnCount = Connection.GetIntOption("ColumnCount", 10);
}
}

/// <summary>
/// When no row was pushed but columns exist and the "pushempty" input is true, one row of empty
/// strings is pushed so the consumer still receives the column names.
/// </summary>
private void PushEmptyRow() {
if (rowCount == 0&&columns.Count() > 0&&OAuthClient.StringUtil2.ToBool(Context.GetInput("pushempty"), false)) {
Context.GetOutputItem().UseVectorItem(true);
OAuthClient.ItemQueue<string> emptyValues = new OAuthClient.ItemQueue<string>(columns.Count());
emptyValues.SetSize(columns.Count());
for (int i = 0; i < columns.Count(); i++) {
emptyValues.SetValue("", i);
}
Context.GetOutputItem().SetKeyIndex((System.Collections.Hashtable)columns.GetKeyMap());
Context.GetOutputItem().SetValues((System.Collections.ArrayList)emptyValues);
Context.PushItem();
}
}

/// <summary>
/// Schema columns are mapped by position in schema.ini. A currency type marks the column numeric.
/// numericColumns is grown to hold every schema column.
/// </summary>
private bool LoadSchemaColumns() {
OAuthClient.ItemList<MelmeTro.MIRORELItem> schemaColumns = Settings.Schema.GetColumns();
if (this.numericColumns.Length < schemaColumns.GetCount()) {
System.Array.Resize(ref this.numericColumns, schemaColumns.GetCount());
}
int index = 0;
foreach (MelmeTro.MIRORELItem column in schemaColumns.GetItems()) {
if (OAuthClient.StringUtil2.EqualsIgnoreCase(column.GetAttr("DataTypeName"), "currency")) {
this.numericColumns[index] = true;
}
columns.AddColumn(column.GetAttr("ColumnName"), index++);
}
if (Settings.HasHeader) {
AddRowsNextColumn(true);
return true;
}
return true;
}

/// <summary>
/// "rows@next" is appended once, at the end of the map. resetValues true discards the current
/// values, used when the first record was a header. false keeps them as the first data row.
/// </summary>
private void AddRowsNextColumn(bool resetValues) {
if (Settings.PushRowsNext&&!columns.GetKeyMap().ContainsKey((object)"rows@next")) {
rowsNextIndex = columns.Count();
columns.AddColumn("rows@next", rowsNextIndex);
}
if (resetValues) {
values = new OAuthClient.ItemList2(columns.Count());
values.SetSize(columns.Count());
}
}

/// <summary>
/// Rewrites names in place so that no two are equal after ToLowerKey. Blank names become
/// "Col"+position when includeEmpty is set. Example with includeEmpty: ["Id","id","","Id"] becomes
/// "Id","id1","Col2","Id2", because "Id1" collides with "id1".
/// </summary>
private void MakeUniqueHeaders(OAuthClient.ItemList2 headers, bool includeEmpty) {
OAuthClient.VariableDictionary<string, string> used = new OAuthClient.VariableDictionary<string, string>();
for (int i = 0; i < headers.GetSize(); i++) {
string name = "";
if (includeEmpty) {
name = "Col"+i;
}
if (!OAuthClient.StringUtil2.IsNullOrEmpty((string)headers.GetValue(i))) {
name = (string)headers.GetValue(i);
}
string unique = name;
int suffix = 0;
while (!OAuthClient.StringUtil2.IsNullOrEmpty(unique)&&used.ContainsKey((object)OAuthClient.StringUtil2.ToLowerKey(unique))) {
suffix++;
unique = name+suffix;
}
used.Put(OAuthClient.StringUtil2.ToLowerKey(unique), "");
headers.Replace(i, (object)unique);
}
}

/// <summary>
/// Runs once, on the first kept record. It returns true when that record was consumed as a header
/// rather than data. Column names come from schema.ini columns, from a header row, or else from the
/// input colname list or Col0..ColN-1, optionally remapped through RSD internal names.
/// </summary>
private bool ProcessHeader() {
if (!isFirstRow) {
return false;
}
isFirstRow = false;
int schemaColumnCount = Settings.Schema == null ? -1 : Settings.Schema.GetColumns().GetCount();
// With schema columns, the expected width is the schema count, and the record counts as a header
// when HDR or the schema's ColNameHeader is on.
if (schemaColumnCount > 0) {
this.expectedColumnCount = schemaColumnCount;
if (LoadSchemaColumns()) {
AddRowsNextColumn(false);
return Settings.HasHeader||Settings.Schema.ColNameHeaderEnabled();
}
} else {
int i;
string name;
if (Settings.HasHeader&&!Settings.ColumnsFromRsd) {
this.expectedColumnCount = values.GetSize();
MakeUniqueHeaders(values, Settings.IncludeEmptyHeaders);
for (i = 0; i < values.GetSize(); i++) {
name = Settings.UseSimpleColumnNames ? OAuthClient.StringUtil2.SimplifyColumnName((string)values.GetValue(i)) : (string)values.GetValue(i);
columns.AddColumn(name, i);
}
this.AddExtraColumns();
AddRowsNextColumn(true);
return true;
}
// Returning false below sends this header record back to ClearMessages, where skipNextRow drops it
// instead of pushing it.
if (Settings.HasHeader) {
this.skipNextRow = true;
}
OAuthClient.ColumnInfoCollection tableColumns = new OAuthClient.ColumnInfoCollection();
OAuthClient.ItemList<string> names, defaultNames;
if (Settings.ColumnsFromRsd) {
OAuthClient.IConnection connection = (OAuthClient.IConnection)(object)Context.GetObject("connection");
EvdeFen.Sql.SqlParser query = (EvdeFen.Sql.SqlParser)(object)Context.GetObject("query");
tableColumns = connection.GetTableColumns((string)null, (string)null, query.GetStatement().GetTableName());
}
names = OAuthClient.StringUtil2.ToItemList(inputColumnNames);
defaultNames = new OAuthClient.ItemList<string>();
for (int j = 0; j < values.GetSize(); j++) {
defaultNames.Add("Col"+j);
}
if (names.GetCount() == 0) {
names = defaultNames;
}
if (this.expectedColumnCount == -1) {
this.expectedColumnCount = names.GetCount();
}
for (int j = 0; j < names.GetCount(); j++) {
string columnName = names.GetAt(j);
int index = j;
if (Settings.ColumnsFromRsd) {
// An RSD internal name moves the column to that name's position in the header record, or in
// Col0..ColN-1 when there is no header.
string internalName = tableColumns.GetColumnByName(columnName) != null ? tableColumns.GetColumnByName(columnName).GetExtraInfo("other:internalname") : "";
if (!OAuthClient.StringUtil2.IsNullOrEmpty(internalName)) {
index = Settings.HasHeader ? values.IndexOf((object)internalName) : defaultNames.IndexOf(internalName);
}
}
columns.AddColumn(columnName, index);
// RowNumber and _ResourceURI are filled by PushRow rather than read from the file, so they are not
// counted as expected fields.
if (Settings.UseRowNumbers && OAuthClient.StringUtil2.EqualsIgnoreCase("RowNumber", columnName)) {
rowNumberIndex = index;
this.expectedColumnCount--;
}
if (Settings.IncludeResourceColumns && OAuthClient.StringUtil2.EqualsIgnoreCase("_ResourceURI", columnName)) {
resourceUriIndex = index;
this.expectedColumnCount--;
}
}
this.AddExtraColumns();
AddRowsNextColumn(false);
return false;
}
AddRowsNextColumn(true);
return true;
}

/// <summary>
/// Adds RowNumber and _ResourceURI at the end of the map only if they are enabled and not already
/// mapped.
/// </summary>
private void AddExtraColumns() {
if (Settings.UseRowNumbers && rowNumberIndex == -1) {
rowNumberIndex = columns.Count();
columns.AddColumn("RowNumber", rowNumberIndex);
}
if (Settings.IncludeResourceColumns && resourceUriIndex == -1) {
resourceUriIndex = columns.Count();
columns.AddColumn("_ResourceURI", resourceUriIndex);
}
}

/// <summary>
/// values is extended when synthetic columns lie beyond it. rowCount is already incremented, so the
/// first pushed row gets "1" in both rows@next and RowNumber, and _ResourceURI gets Settings.Uri.
/// </summary>
private void PushRow() {
MelmeTro.MIRORELItem output = Context.GetOutputItem();
output.ClearAttrs((string)null);
output.UseVectorItem(true);
output.SetKeyIndex((System.Collections.Hashtable)columns.GetKeyMap());
if (Settings.PushRowsNext) {
if (columns.Count() > values.GetSize()) {
values.SetSize(columns.Count());
}
values[rowsNextIndex] = (object)OAuthClient.StringUtil2.IntToString(rowCount);
}
if (Settings.IncludeResourceColumns&&resourceUriIndex !=-1) {
if (columns.Count() > values.GetSize()) {
values.SetSize(columns.Count());
}
values[resourceUriIndex] = (object)Settings.Uri;
}
if (Settings.UseRowNumbers&&rowNumberIndex !=-1) {
if (columns.Count() > values.GetSize()) {
values.SetSize(columns.Count());
}
values[rowNumberIndex] = (object)OAuthClient.StringUtil2.IntToString(rowCount);
}
output.SetValues((System.Collections.ArrayList)values);
Context.PushItem();
}

/// <summary>
/// The column is chosen by the current columnIndex, so callers must set columnIndex to the field's
/// position before calling. Only non-null values in columns marked numeric are changed.
/// </summary>
private string CleanNumeric(string value) {
if (value != null&&this.numericColumns.Length > this.columnIndex&&this.numericColumns[this.columnIndex]) {
value = OAuthClient.StringUtil2.RegexReplace(value, "[^\\d-.,]+", "");
}
return value;
}

private void LogDebug(string message) {
if (Logger != null) {
Logger.Log(3, (EvdeFen.Sql.ILogModule)OAuthClient.LogCategory.Unspecified, "\r\n"+message);
}
}

/// <summary>
/// Logs only at verbosity 3 or more, and stops once the running total reaches 2097152. That total
/// grows by the whole buffer's length on each call.
/// </summary>
private void LogBuffer(char[] buffer, int offset, int count) {
if (loggedBytes < 2097152 && Settings.Verbosity >= 3) {
LogDebug("Current buffer data:");
LogDebug(new string(buffer, offset, count));
loggedBytes+=buffer.Length;
}
}
/// <summary>
/// Count is one more than the highest index added, not the number of names. Gaps or shared indexes
/// do not reduce it.
/// </summary>
private sealed class ColumnMap2 {
private readonly OAuthClient.HeaderCollection map = new OAuthClient.HeaderCollection();

private int count;

public void AddColumn(string name, int index) {
if (index + 1 > count) {
count = index+1;
}
map.Put(name, (object)index);
}

public int Count() {
return count;
}

public OAuthClient.HeaderCollection GetKeyMap() {
return map;
}
}
}
}
