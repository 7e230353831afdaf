/*
 * Builds the read options for one CSV table from the input item's attributes, each with a fallback
 * default. An optional schema.ini can then override the delimiter, fixed-width mode, scan depth,
 * header flag and charset. Also holds helpers that turn FMT and RowDelimiter text into delimiter
 * strings.
 */
using System;
using EvdeFen.Sql;
using System.Data.CData.REST;
using MelmeTro;

namespace OAuthClient {
internal class CsvSettings {
public EncodingConverter Codec;

public string Delimiter;

public string RowDelimiter;

public bool HasHeader;

public bool IncludeEmptyHeaders;

public string Uri;

public string LogFile;

public int Verbosity;

public int RowScanDepth;

public int SkipTop;

public bool SkipHeaderComments;

public int Limit;

public bool PushRowsNext;

public SchemaIni Schema;

public bool UseRowNumbers;

public string SecondaryPath;

public bool ColumnsFromRsd;

public string Method;

public bool FixedLength;

public string Data;

public bool IncludeSubDirectories;

public string IncludeFiles;

public bool IncludeResourceColumns;

public string MetadataUri;

public bool AggregateFiles;

public char QuoteCharacter;

public char QuoteEscapeCharacter;

public bool PushEmptyValuesAsNull;

public bool PushNullTextAsNull;

public string NullValues;

public bool IgnoreBlankRows;

public int DirectoryRetrievalDepth;

public bool ExcludeFileExtensions;

public string PathSeparator;

public bool IgnoreIncompleteRows;

public int MaxCellLength;

public bool TrimSpaces;

public string BatchNamingConvention;

public bool CreateBatchFolder;

public bool UseSimpleColumnNames;

private CsvSettings() {
}

/// <summary>
/// The table name is taken from the item's "TableName" attribute.
/// </summary>
public static OAuthClient.CsvSettings Create(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, OAuthClient.StateStore store) {
return CreateFromItem(context, item, item.GetAttr("TableName"), store);
}

public static OAuthClient.CsvSettings CreateFromItem(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, string tableName, OAuthClient.StateStore store) {
OAuthClient.CsvSettings settings = new OAuthClient.CsvSettings();
string charset = item.GetAttr("Charset");
if (OAuthClient.StringUtil2.IsNullOrEmpty(charset)) {
charset = "utf-8";
}
settings.Codec = new OAuthClient.EncodingConverter(charset);
settings.LogFile = item.GetAttr("logFile");
settings.Uri = item.GetAttr("URI");
settings.IncludeEmptyHeaders = OAuthClient.StringUtil2.ToBool(item.GetAttr("IncludeEmptyHeaders"), false);
settings.PushRowsNext = OAuthClient.StringUtil2.ToBool(item.GetAttr("pushrowsnext"), false);
settings.HasHeader = OAuthClient.StringUtil2.ToBool(item.GetAttr("HDR"), false);
settings.UseRowNumbers = OAuthClient.StringUtil2.ToBool(item.GetAttr("userownumbers"), false);
settings.RowScanDepth = OAuthClient.StringUtil2.ToInt(item.GetAttr("rowScanDepth"), 1000);
settings.Verbosity = OAuthClient.StringUtil2.ToInt(item.GetAttr("verbosity"), 3);
settings.Limit = OAuthClient.StringUtil2.ToInt(item.GetAttr("limit"), -1);
settings.SkipTop = OAuthClient.StringUtil2.ToInt(item.GetAttr("skipTop"), 0);
settings.SkipHeaderComments = OAuthClient.StringUtil2.ToBool(item.GetAttr("skipHeaderComments"), false);
settings.SecondaryPath = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("secondarypath"), null);
settings.IncludeSubDirectories = OAuthClient.StringUtil2.ToBool(item.GetAttr("IncludeSubDirectories"), false);
settings.DirectoryRetrievalDepth = OAuthClient.StringUtil2.ToInt(item.GetAttr("DirectoryRetrievalDepth"), -1);
settings.ColumnsFromRsd = OAuthClient.StringUtil2.ToBool(item.GetAttr("ColumnsFromRSD"), false);
settings.Method = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("Method"), "GET");
settings.Data = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("Data"), "");
settings.IncludeFiles = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("IncludeFiles"), "CSV,TXT,TAB");
settings.ExcludeFileExtensions = OAuthClient.StringUtil2.ToBool(item.GetAttr("ExcludeFileExtensions"), false);
settings.MetadataUri = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("MetadataDiscoveryURI"), "");
settings.AggregateFiles = OAuthClient.StringUtil2.ToBool(item.GetAttr("AggregateFiles"), false);
settings.IncludeResourceColumns = OAuthClient.StringUtil2.ToBool(item.GetAttr("IncludeResourceColumns"), false);
// Only the first character is kept. A "NONE" value is handled after this line because here it
// would store 'N'. The escape character defaults to the NUL character.
settings.QuoteCharacter = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("QuoteCharacter"), "\"")[0];
settings.QuoteEscapeCharacter = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("QuoteEscapeCharacter"), "\0")[0];
settings.PushEmptyValuesAsNull = OAuthClient.StringUtil2.ToBool(item.GetAttr("PushEmptyValuesAsNull"), false);
settings.PushNullTextAsNull = OAuthClient.StringUtil2.ToBool(item.GetAttr("PushNullTextAsNull"), false);
settings.NullValues = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("NullValues"), "");
settings.IgnoreBlankRows = OAuthClient.StringUtil2.ToBool(item.GetAttr("IgnoreBlankRows"), false);
settings.IgnoreIncompleteRows = OAuthClient.StringUtil2.ToBool(item.GetAttr("IgnoreIncompleteRows"), false);
settings.PathSeparator = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("PathSeparator"), "_");
settings.MaxCellLength = OAuthClient.StringUtil2.ToInt(item.GetAttr("MaxCellLength"), -1);
settings.TrimSpaces = OAuthClient.StringUtil2.ToBool(item.GetAttr("TrimSpaces"), false);
settings.BatchNamingConvention = OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("BatchNamingConvention"), "Timestamp_BatchNumber");
settings.CreateBatchFolder = OAuthClient.StringUtil2.ToBool(item.GetAttr("CreateBatchFolder"), true);
settings.UseSimpleColumnNames = OAuthClient.StringUtil2.ToBool(item.GetAttr("UseSimpleColumnNames"), true);
// Replaces the 'N' stored above with '\0' when the attribute is "NONE", ignoring case.
if (OAuthClient.StringUtil2.EqualsIgnoreCase(OAuthClient.StringUtil2.ValueOrDefault(item.GetAttr("QuoteCharacter"), "\""), "NONE")) {
settings.QuoteCharacter = '\0';
}
// RowDelimiter text starting with "0x" is hex-decoded. Any other value, null included, is kept
// unchanged.
settings.Delimiter = ParseDelimiter(item.GetAttr("FMT"));
settings.RowDelimiter = DecodeHexDelimiter(item.GetAttr("RowDelimiter"));
// Unless SkipSchemaIni is set, a SchemaIni is built, and with AggregateFiles the connection-level
// URI is used instead of the table's. Delimiter, FixedLength and Schema are applied only when the
// file exists and a matching section loads. Scan rows, the header flag and the charset are applied
// even when LoadSchema returned false, so values from a global [schema.ini] section still take
// effect.
if (!OAuthClient.StringUtil2.ToBool(item.GetAttr("SkipSchemaIni"), false)) {
string schemaIniLocation = item.GetAttr("schemaIniLocation");
string uri = settings.Uri;
OAuthClient.IConnection connection = (OAuthClient.IConnection)(object)context.GetObject("connection");
if (settings.AggregateFiles) {
uri = OAuthClient.PathResolver.GetConnectionUri(connection, item);
}
OAuthClient.SchemaIni schemaIni = new OAuthClient.SchemaIni(uri, schemaIniLocation, tableName, store, connection, settings.AggregateFiles, settings.IncludeFiles);
if (schemaIni.TryCreateSchema(context, item) && schemaIni.LoadSchema()) {
settings.Delimiter = schemaIni.GetDelimiter();
settings.FixedLength = schemaIni.IsFixedLength();
settings.Schema = schemaIni;
}
if (schemaIni.GetMaxScanRows() != -1) {
settings.RowScanDepth = schemaIni.GetMaxScanRows();
}
if (schemaIni.ShouldUseColNameHeader()) {
settings.HasHeader = schemaIni.ColNameHeaderEnabled();
}
if (schemaIni.ShouldUseCharset()) {
settings.Codec = new OAuthClient.EncodingConverter(schemaIni.GetCharset());
}
}
// This fallback runs after the schema lookup, so the schema location is derived from the "URI"
// attribute alone.
if (OAuthClient.StringUtil2.IsNullOrEmpty(settings.Uri)) {
settings.Uri = item.GetAttr("baseuri");
}
return settings;
}

/// <summary>
/// Returns null unless FixedLength. Otherwise it returns one width per schema column, with 0 for a
/// missing "columnsize".
/// </summary>
public int[] GetColumnSizes() {
if (!FixedLength) {
return null;
}
OAuthClient.ItemList<MelmeTro.MIRORELItem> columns = Schema.GetColumns();
int[] sizes = new int[columns.GetCount()];
for (int i = 0; i < columns.GetCount(); i++) {
sizes[i] = OAuthClient.StringUtil2.ToInt(columns.GetAt(i).GetAttr("columnsize"), 0);
}
return sizes;
}

/// <summary>
/// Examples: null or empty gives ","; "TabDelimited" gives a tab; "Delimited(|)" gives the text
/// between the first '(' and the final character, here "|". "Delimited()" throws because start
/// equals end. "FixedLength" is returned as a marker string, a lowercase "0x" prefix is
/// hex-decoded, and anything else is used verbatim.
/// </summary>
public static string ParseDelimiter(string format) {
string delimiter = ",";
if (!OAuthClient.StringUtil2.IsNullOrEmpty(format)) {
string lower = format.ToLower();
if (OAuthClient.StringUtil2.EqualsIgnoreCase(format, "CSVDelimited")) {
delimiter = ",";
} else if (OAuthClient.StringUtil2.EqualsIgnoreCase(format, "TabDelimited")) {
delimiter = "\t";
} else if (OAuthClient.StringUtil2.EqualsIgnoreCase(format, "FixedLength")) {
delimiter = "FixedLength";
} else if ((lower.StartsWith("delimiter(") || lower.StartsWith("delimited(")) && lower.EndsWith(")")) {
int start = format.IndexOf("(")+1;
int end = format.Length-1;
if (start-end == 0) {
throw new MelmeTro.MIRORELException("300", "Please pass the delimiter between the parenthesis. For eg. Delimited(|) or delimiter(|).");
}
delimiter = OAuthClient.StringHelper.Slice(format, format.IndexOf("(")+1, format.Length-1);
} else if (format.StartsWith("0x")) {
delimiter = OAuthClient.StringUtil2.DecodeHex(format);
} else {
delimiter = format ?? "";
}
}
return delimiter;
}

public static string DecodeHexDelimiter(string value) {
string result = value;
if (!OAuthClient.StringUtil2.IsNullOrEmpty(value) && value.StartsWith("0x")) {
result = OAuthClient.StringUtil2.DecodeHex(value);
}
return result;
}
}
}
