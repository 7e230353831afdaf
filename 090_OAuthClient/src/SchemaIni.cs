/*
 * Locates, fetches, caches and parses a schema.ini that describes a table's format and columns.
 * The constructor resolves schemaPath from an explicit location or from the data URI.
 * TryCreateSchema checks that the file exists, downloading it through storage into a temp file
 * when it is not local, and records the outcome in the shared state store under "SCHEMA:"+path.
 * LoadSchema must come after it: it parses the cached file once, applies the global [schema.ini]
 * section and then the table's own section, and builds column items that the getters expose.
 */
using System;
using System.IO;

using EvdeFen.Sql;
using System.Data.CData.REST;
using MelmeTro;

namespace OAuthClient {
internal class SchemaIni {

private bool colNameHeader;

private bool fixedLength;

private readonly OAuthClient.StateStore stateStore;

private string tableName;

private OAuthClient.IniFile iniFile;

private string sectionName;

private readonly OAuthClient.ItemList<MelmeTro.MIRORELItem> columns;

private readonly string includeFiles;

private bool hasColNameHeader;

private bool hasFormat;

private bool hasCharset;

private bool useStorage;

private readonly OAuthClient.IConnection connection;

private readonly bool aggregateFiles;

private OAuthClient.PathSeparatorHolder tempFile;

private string format = "delimited(,)";

private int maxScanRows = -1;

private string charset = "UTF-8";

private string delimiter = ",";

private string schemaPath = "";

/// <summary>
/// For http, https and base64 sources schemaPath stays empty, so TryCreateSchema returns false. A
/// location with an extension is used as the file itself; otherwise "schema.ini" is appended to it.
/// Without a location, the schema is looked for beside the data: in the URI itself if it ends with
/// "/", else in its directory, with separators turned into "/" for storage paths.
/// </summary>
public SchemaIni(string uri, string location, string table, OAuthClient.StateStore store, OAuthClient.IConnection conn, bool aggregate, string includeFileList) {
connection = conn;
aggregateFiles = aggregate;
includeFiles = OAuthClient.StringUtil2.ValueOrDefault(includeFileList, "CSV,TXT,TAB");
if (table == null) {
try {
tableName = OAuthClient.StringUtil2.GetFileName(uri);
} catch (System.IO.IOException) {
tableName = OAuthClient.StringHelper.Slice(uri, uri.Contains("/") ? uri.LastIndexOf("/") : uri.LastIndexOf("\\"));
}
} else {
tableName = table;
}
columns = new OAuthClient.ItemList<MelmeTro.MIRORELItem>();
stateStore = store;
OAuthClient.ConnectionType type = OAuthClient.ConnectionTypeResolver.ResolveType(OAuthClient.StringUtil2.ValueOrDefault(location, uri), null);
if (!(type == OAuthClient.ConnectionType.http||type == OAuthClient.ConnectionType.https||type == OAuthClient.ConnectionType.base64)) {
useStorage = !(type == OAuthClient.ConnectionType.file);
if (!OAuthClient.StringUtil2.IsNullOrEmpty(location)) {
if (!OAuthClient.StringUtil2.IsNullOrEmpty(OAuthClient.StringUtil2.GetExtension(location))) {
schemaPath = location;
return;
}
if (useStorage) {
if (!location.EndsWith("/")) {
location+="/";
}
schemaPath = location+"schema.ini";
return;
}
schemaPath = OAuthClient.StringUtil2.CombinePath(location, "schema.ini");
return;
}
string root, relative, directory;
if (useStorage) {
if (uri.EndsWith("/")) {
schemaPath = uri+"schema.ini";
return;
}
root = OAuthClient.PathResolver.GetRootPrefix(uri);
relative = root.Length <= uri.Length ? StringHelper.Slice(uri, root.Length) : "";
directory = root+OAuthClient.StringUtil2.ReplaceAll(OAuthClient.StringUtil2.ValueOrDefault(OAuthClient.StringUtil2.GetDirectoryName(relative), ""), PathSeparatorHolder.GetSeparator(), "/");
if (!directory.EndsWith("/")) {
directory+="/";
}
schemaPath = directory+"schema.ini";
return;
}
string localDirectory = OAuthClient.StringUtil2.IsDirectory(uri) ? uri : OAuthClient.StringUtil2.GetDirectoryName(uri);
schemaPath = OAuthClient.StringUtil2.CombinePath(localDirectory, "schema.ini");
}
}

/// <summary>
/// Turns one ColN entry into a column item. N is 1-based, so "Col2" gives Ordinal 1, and "Col0" or
/// a non-number throws. The definition is split on spaces into name, type, then alternating
/// attribute name and value; a quoted name may contain spaces. Example: "Col2" with "Unit Price"
/// Currency Width 10 yields name Unit Price, type decimal and a width attribute of "10". A missing
/// type becomes "Char".
/// </summary>
public static MelmeTro.MIRORELItem CreateColumnItem(OAuthClient.IConnection conn, string key, string definition) {
if (!key.ToLower().StartsWith("col")) {
throw new MelmeTro.MIRORELException("300", "Cannot parse attribute.");
}
int ordinal = -1;
try {
ordinal = int.Parse(OAuthClient.StringHelper.Slice(key, 3));
ordinal--;
} catch (System.Exception) {
}
if (ordinal == -1) {
throw new MelmeTro.MIRORELException("300", "Column index should start from 1 and be a valid integer.");
}
OAuthClient.TextBuilder2 name = new OAuthClient.TextBuilder2();
OAuthClient.TextBuilder2 typeName = new OAuthClient.TextBuilder2();
int valuePart = 0;
OAuthClient.TextBuilder2 attributeName = new OAuthClient.TextBuilder2();
OAuthClient.TextBuilder2 attributeValue = new OAuthClient.TextBuilder2();
OAuthClient.HeaderCollection attributes = new OAuthClient.HeaderCollection();
int position = 0;
bool quoted = false;
bool escaped = false;
bool closed = false;
// The trailing space ensures the last attribute pair is stored by the space case.
if (!definition.EndsWith(" ")) {
definition+=" ";
}
char[] chars = definition.ToCharArray();
foreach (char ch in chars) {
switch(ch) {
case ' ' :
if (position >= 2) {
int nextPart;
if (valuePart != 0) {
nextPart = 0;
} else {
nextPart = 1;
}
valuePart = nextPart;
if (attributeName.GetLength()!=0&&attributeValue.GetLength()!=0) {
attributes.Put(attributeName.ToString().ToLower(), attributeValue.ToString());
attributeName.SetLength(0);
attributeValue.SetLength(0);
}
}
// Outside a quoted name every space advances position. Inside quotes, position 0 spaces are kept
// as part of the name, and the space right after the closing quote resets closed without
// advancing, since the quote already moved to the type.
if (!quoted||position != 0&&!closed) {
position++;
break;
}
closed = false;
if (position != 0) {
break;
}
AppendChar(name, typeName, attributeName, attributeValue, position, closed, ch, valuePart);
break;
case '\\' :
if (escaped) {
break;
}
escaped = true;
break;
case '\"' :
if (!escaped&&position == 0&&name.GetLength() == 0) {
quoted = true;
break;
}
if (quoted&&position == 0) {
closed = true;
position++;
break;
}
AppendChar(name, typeName, attributeName, attributeValue, position, closed, ch, valuePart);
break;
default :
escaped = false;
AppendChar(name, typeName, attributeName, attributeValue, position, closed, ch, valuePart);
break;
}
}
if (typeName.GetLength() == 0) {
typeName.Append("Char");
}
if (OAuthClient.StringUtil2.EqualsIgnoreCase(typeName.ToString(), "Currency")) {
typeName = new OAuthClient.TextBuilder2("decimal");
}
MelmeTro.MIRORELItem item = OAuthClient.ItemFactory.CreateEmptyItem();
item.SetAttr("Ordinal", string.Concat(ordinal));
item.SetAttr("ColumnName", name.ToString());
item.SetAttr("IsKey", "false");
item.SetAttr("DataTypeName", typeName.ToString());
item.SetAttr("Description", "generated column.");
int typeCode = OAuthClient.TimeConstants.GetTypeCode(typeName.ToString());
// A negative or non-integer width throws. Depending on the type code, the width becomes
// NumericPrecision, with NumericScale added for some codes, or ColumnSize.
if (attributes.ContainsKey((object)"width")) {
string width = attributes.Get("width").ToString();
try {
if (int.Parse(width) < 0) {
throw new MelmeTro.MIRORELException("300", "Invalid numeric value specified for variable: [width]. Value must be 0 or higher.");
}
} catch (System.Exception ex) when (!(ex is MelmeTro.MIRORELException)) {
throw new MelmeTro.MIRORELException("300", "Invalid numeric value specified for variable: [width].");
}
OAuthClient.ColumnSizeBase sizeRules = new OAuthClient.ColumnSizeRules(conn);
EvdeFen.Sql.ResultDataType descriptor;
try {
descriptor = sizeRules.Describe(typeCode, -1, -1, -1);
} catch (System.Exception ex) {
throw new MelmeTro.MIRORELException("DataTypeDescriptor", OAuthClient.StringUtil2.GetErrorMessage(ex), ex);
}
if (typeCode == 11||typeCode == 10||typeCode == 2||typeCode == 12||typeCode == 15||typeCode == 8) {
item.SetAttr("NumericPrecision", width);
} else if (typeCode == 7) {
item.SetAttr("NumericPrecision", width);
item.SetAttr("NumericScale", string.Concat(descriptor.Scale));
} else {
item.SetAttr("ColumnSize", width);
if (typeCode == 17||typeCode == 6) {
item.SetAttr("NumericScale", string.Concat(descriptor.Scale));
}
}
}
return item;
}

/// <summary>
/// Position 0 fills the name, 1 the type, and 2 or more the attribute name or value as chosen by
/// valuePart, which flips at each space. Any character arriving while closed is set, directly after
/// a closing quote, throws.
/// </summary>
private static void AppendChar(OAuthClient.TextBuilder2 name, OAuthClient.TextBuilder2 typeName, OAuthClient.TextBuilder2 attributeName, OAuthClient.TextBuilder2 attributeValue, int position, bool closed, char ch, int valuePart) {
if (closed) {
throw new MelmeTro.MIRORELException("300", "Expected end of string, found: ["+ch.ToString()+"].");
}
switch(position) {
case 0 :
name.Append(ch);
return;
case 1 :
typeName.Append(ch);
return;
default :
if (valuePart == 0) {
attributeName.Append(ch);
return;
}
attributeValue.Append(ch);
return;
}
}

/// <summary>
/// Cached state 1 means found and 2 means missing, so both return without new I/O; any other cached
/// state is checked again. For storage paths the input's attributes are copied with URI replaced,
/// and the file is downloaded into a temp file kept in the cache entry for LoadSchema. Any failure,
/// including the disk access check, deletes the temp file and caches state 2, so later calls do not
/// retry.
/// </summary>
public bool TryCreateSchema(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem input) {
if (OAuthClient.StringUtil2.IsNullOrEmpty(schemaPath)) {
return false;
}
OAuthClient.SchemaIni.SchemaCacheEntry cached = (OAuthClient.SchemaIni.SchemaCacheEntry)(object)stateStore.Get("SCHEMA:"+schemaPath);
if (cached != null) {
if (cached.State == 1) {
return true;
}
if (cached.State == 2) {
return false;
}
}
if (useStorage) {
MelmeTro.MIRORELItem item = context.CreateItem();
OAuthClient.StringUtil2.CopyAttributes(input, item, false);
item.SetAttr("URI", schemaPath);
OAuthClient.ConnectionContext connectionContext = new OAuthClient.ConnectionContext(context, item);
OAuthClient.StorageBase storage = null;
OAuthClient.IDataStream stream = null;
try {
OAuthClient.ProviderUtilities.CheckAccess((OAuthClient.IDataSession)connection, "diskio", "SchemaDefinition");
tempFile = OAuthClient.PathSeparatorHolder.CreateTemp("schema", ".ini.tmp");
stream = new OAuthClient.OutputStreamSink((System.IO.Stream)(BinaryValue)new OAuthClient.TempFileStream(tempFile));
connectionContext.SetOutputStream(stream);
storage = OAuthClient.ConnectionFactory.GetInstance().CreateStorage(connectionContext);
storage.Process(new OAuthClient.StorageItem(connectionContext.GetConnectionType(), connectionContext.GetPath()));
stateStore.Put("SCHEMA:"+schemaPath, new OAuthClient.SchemaIni.SchemaCacheEntry(1, (OAuthClient.IniFile)null, tempFile));
return true;
} catch (System.Exception) {
if (tempFile != null) {
tempFile.Delete();
}
stateStore.Put("SCHEMA:"+schemaPath, new OAuthClient.SchemaIni.SchemaCacheEntry(2));
return false;
} finally {
if (stream != null) {
try {
stream.CloseSource();
} catch (System.Exception) {
}
}
if (storage != null) {
storage.Close();
}
}
}
bool exists = OAuthClient.StringUtil2.FileExists(schemaPath);
stateStore.Put("SCHEMA:"+schemaPath, new OAuthClient.SchemaIni.SchemaCacheEntry(exists ? 1 : 2));
return exists;
}

/// <summary>
/// The file is parsed on first load and the result is stored in the shared entry, so later
/// instances reuse it; a downloaded temp file is deleted after parsing. The global section's values
/// serve as defaults that the table section overrides, and the has* flags are combined with OR.
/// Returns false when no section matches.
/// </summary>
public bool LoadSchema() {
OAuthClient.SchemaIni.SchemaCacheEntry entry = (OAuthClient.SchemaIni.SchemaCacheEntry)(object)stateStore.Get("SCHEMA:"+schemaPath);
if (entry != null) {
if (entry.Schema == null) {
if (useStorage) {
try {
entry.Schema = OAuthClient.IniFile.Parse(new OAuthClient.BinaryInputStream(entry.TempFile));
entry.TempFile.Delete();
} catch (System.IO.FileNotFoundException) {
throw new MelmeTro.MIRORELException("SchemaIni", OAuthClient.StringUtil2.Format("Cannot load schema file, the path: [{0}] does not exists.", new string[] {schemaPath}));
}
} else {
entry.Schema = OAuthClient.IniFile.Load(schemaPath);
}
}
iniFile = entry.Schema;
}
if (iniFile == null) {
throw new MelmeTro.MIRORELException("SchemaIni", OAuthClient.StringUtil2.Format("Cannot load schema file, the path: [{0}] does not exists.", new string[] {schemaPath}));
}
if (iniFile.HasSection("schema.ini")) {
hasColNameHeader = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue("schema.ini", "ColNameHeader"));
hasCharset = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue("schema.ini", "CharacterSet"));
hasFormat = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue("schema.ini", "Format"));
colNameHeader = OAuthClient.StringUtil2.ToBool(iniFile.GetValue("schema.ini", "ColNameHeader"), colNameHeader);
format = OAuthClient.StringUtil2.ValueOrDefault(iniFile.GetValue("schema.ini", "Format"), format);
this.maxScanRows = OAuthClient.StringUtil2.ToInt(iniFile.GetValue("schema.ini", "MaxScanRows"), this.maxScanRows);
charset = OAuthClient.StringUtil2.ValueOrDefault(iniFile.GetValue("schema.ini", "CharacterSet"), charset);
}
bool found;
if (aggregateFiles) {
this.sectionName = "AggregatedFiles";
} else {
// A section is chosen when its extension passes the include patterns and either its full name or
// its name without extension matches the table. Example: table "orders" matches section
// "Orders.csv" through the pattern "CSV" expanded to "*.CSV" and the base name "Orders".
foreach (string section in iniFile.GetSectionNames()) {
if (!OAuthClient.StringUtil2.IsNullOrEmpty(section)&&MatchesIncludeFiles(section, includeFiles)) {
try {
string baseName = OAuthClient.StringUtil2.GetFileNameWithoutExtension(section);
if (MatchesName(section, tableName)||MatchesName(baseName, tableName)) {
this.sectionName = section;
break;
}
} catch (System.IO.IOException) {
}
}
}
}
found = this.sectionName != null&&iniFile.HasSection(this.sectionName);
if (found) {
hasColNameHeader = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue(this.sectionName, "ColNameHeader"))||hasColNameHeader;
hasCharset = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue(this.sectionName, "CharacterSet"))||hasCharset;
hasFormat = !OAuthClient.StringUtil2.IsNullOrEmpty(iniFile.GetValue(this.sectionName, "Format"))||hasFormat;
colNameHeader = OAuthClient.StringUtil2.ToBool(iniFile.GetValue(this.sectionName, "ColNameHeader"), colNameHeader);
format = OAuthClient.StringUtil2.ValueOrDefault(iniFile.GetValue(this.sectionName, "Format"), format);
this.maxScanRows = OAuthClient.StringUtil2.ToInt(iniFile.GetValue(this.sectionName, "MaxScanRows"), this.maxScanRows);
charset = OAuthClient.StringUtil2.ValueOrDefault(iniFile.GetValue(this.sectionName, "CharacterSet"), charset);
charset = OAuthClient.CodePageTable.ResolveCodePageName(charset);
// Only csvdelimited, tabdelimited, fixedlength and delimited(x) are accepted. For delimited, the
// text between the first '(' and the last ')' must be non-empty. Fixed length keeps the default
// "," delimiter.
string lowerFormat = format.ToLower();
if (lowerFormat.Equals("csvdelimited")) {
this.delimiter = ",";
} else if (lowerFormat.Equals("tabdelimited")) {
this.delimiter = "\t";
} else if (lowerFormat.Equals("fixedlength")) {
fixedLength = true;
} else if (lowerFormat.StartsWith("delimited")) {
if (!format.Contains("(")||!format.Contains(")")||format.IndexOf("(") > format.LastIndexOf(")")) {
throw new MelmeTro.MIRORELException("SchemaIni", OAuthClient.StringUtil2.Format("Invalid {0} specified in: [{1}] at section [{2}]", new string[] {"format", schemaPath, this.sectionName}));
}
string value = OAuthClient.StringHelper.Slice(format, format.IndexOf("(")+1, format.LastIndexOf(")"));
if (value.Length < 1) {
throw new MelmeTro.MIRORELException("SchemaIni", OAuthClient.StringUtil2.Format("Invalid {0} specified in: [{1}] at section [{2}]", new string[] {"format", schemaPath, this.sectionName}));
}
this.delimiter = value;
} else {
throw new MelmeTro.MIRORELException("SchemaIni", OAuthClient.StringUtil2.Format("Invalid {0} specified in: [{1}] at section [{2}]", new string[] {"format", schemaPath, this.sectionName}));
}
// Every Col* key except ColNameHeader becomes a column item, in the order GetKeysMatching returns.
foreach (string columnKey in iniFile.GetKeysMatching(this.sectionName, "Col*")) {
if (!OAuthClient.StringUtil2.EqualsIgnoreCase(columnKey, "ColNameHeader")) {
columns.Add(CreateColumnItem(connection, columnKey, iniFile.GetValue(this.sectionName, columnKey)));
}
}
}
return found;
}

public bool ShouldUseColNameHeader() {
return hasColNameHeader;
}

public bool ShouldUseCharset() {
return hasCharset;
}

public bool ColNameHeaderEnabled() {
return colNameHeader;
}

public int GetMaxScanRows() {
return this.maxScanRows;
}

public string GetCharset() {
return charset;
}

public string GetDelimiter() {
return this.delimiter;
}

public OAuthClient.ItemList<MelmeTro.MIRORELItem> GetColumns() {
return columns;
}

public bool IsFixedLength() {
return fixedLength;
}

/// <summary>
/// NOEXT ends the search at once, answering only whether the name has no dot, so patterns after it
/// are never tried. A bare extension such as "csv" or ".csv" is widened to "*.csv", while patterns
/// starting with '*' are used unchanged.
/// </summary>
private static bool MatchesIncludeFiles(string name, string patterns) {
if (patterns == null) {
return false;
}
foreach (string pattern in OAuthClient.StringUtil2.SplitTrimmed(patterns, true, ",")) {
if (OAuthClient.StringUtil2.EqualsIgnoreCase(pattern, "NOEXT")) {
return name.IndexOf('.') == -1;
}
if (OAuthClient.StringUtil2.MatchesWildcard(pattern, name)) {
return true;
}
string wildcard = pattern;
if (wildcard != null&&wildcard.Length > 0) {
char first = wildcard[0];
if (first == '.') {
wildcard = "*"+wildcard;
} else if (first != '*') {
wildcard = "*."+wildcard;
}
}
if (OAuthClient.StringUtil2.MatchesWildcard(wildcard, name)) {
return true;
}
}
return false;
}

/// <summary>
/// Also treats the section name as a wildcard pattern, so a section "Sales*.csv" matches the table
/// "Sales_Q1.csv".
/// </summary>
private static bool MatchesName(string name, string table) {
return OAuthClient.StringUtil2.EqualsIgnoreCase(table, name)||OAuthClient.StringUtil2.MatchesWildcard(name, table);
}
/// <summary>
/// State 1 means the file exists and 2 means it does not. Schema and TempFile are set only for
/// storage downloads until LoadSchema parses the file.
/// </summary>
public sealed class SchemaCacheEntry : OAuthClient.IStorage {
public readonly int State = 0;

public OAuthClient.IniFile Schema;

public OAuthClient.PathSeparatorHolder TempFile;

public SchemaCacheEntry(int state) {
State = state;
}

public SchemaCacheEntry(int state, OAuthClient.IniFile schema, OAuthClient.PathSeparatorHolder tempFile) {
State = state;
Schema = schema;
TempFile = tempFile;
}

public void Release() {
}
}
}
}
