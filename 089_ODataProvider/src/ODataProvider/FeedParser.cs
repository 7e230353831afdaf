/*
 * Infers a one-entity schema from the first entry of an OData feed that arrives as a character
 * stream. The caller reports encoding, version, content type and format, then pushes chunks
 * through Write, which hands them to the XML or JSON reader. The XML or JSON reader calls back
 * VisitExpressionList with rows, and that method collects the properties and, for XML, the type
 * and set names. Close then rethrows any stored error, fills in missing names, maps JSON sample
 * values to Edm types, and adds a SchemaInfo2 to the result. OnFormatDetected must run before
 * Write; otherwise the first chunk records an error.
 */
namespace ODataProvider {
internal partial class FeedParser : ODataClient, IFeedSink, IExpressionVisitor, IOrderVisitor {
string entitySetName;
string entityTypeName;
string contentType;
string potentialXpath;
bool isJson;
bool isXml;
/// <summary>
/// Holds the first exception from Write until Close, so later chunks are not parsed.
/// </summary>
System.Exception error;
readonly RecordReader xmlReader;
readonly JsonFeedFilter jsonReader;
/// <summary>
/// Sample value per property name, created only for JSON; Close turns these samples into Edm types.
/// </summary>
JsonPropertyWriter jsonTypes;
bool sortColumns;
readonly ContentItem result = new ContentItem();
readonly ItemList<FeedProperty> properties = new ItemList<FeedProperty>();
readonly KeyValueMap<string, FeedProperty> propertyMap = new KeyValueMap<string, FeedProperty>();
public FeedParser(IStreamContext context) {
Context = context;
xmlReader = CreateXmlReader(context, this);
jsonReader = CreateJsonReader(context, this);
// An empty or missing setting keeps the false default; ParseBool also falls back to the current
// value.
if (!StringUtil.IsNullOrEmpty(Context.GetProperty("sortFeedURLColumns"))) {
sortColumns = StringUtil.ParseBool(Context.GetProperty("sortFeedURLColumns"), sortColumns);
}
}
public void OnStartElement(string encoding) {
xmlReader.SetEncoding(encoding);
jsonReader.SetEncoding(encoding);
}
public void OnElementName(string version) {
SetODataVersion(version);
}
public void OnBooleanValue(bool value) {
}
public void OnObjectEnd(MetadataRequest request) {
}
public void OnContentType(string value) {
contentType = value;
}
public void OnFormatDetected(string format) {
// The "json" test ignores case but the "xml"/"atom" test does not; any other format is kept in
// Format for the error text.
if (!StringUtil.IsNullOrEmpty(format) && format.ToLower().Contains("json")) {
isJson = true;
jsonTypes = new JsonPropertyWriter();
return;
}
if (!StringUtil.IsNullOrEmpty(format)) {
if (format.Contains("xml") || format.Contains("atom")) {
this.isXml = true;
return;
}
}
Format = format;
}
public override ContentItem GetResult() {
return result;
}
public void OnProcessingInstruction(string value) {
}
public void Write(char[] buffer, int offset, int count) {
if (error == null) {
try {
if (isJson) {
if (jsonReader != null) {
jsonReader.Parse(buffer, offset, count);
}
} else if (this.isXml) {
xmlReader.ParseBuffer(buffer, offset, count);
} else {
error = LocalizedErrors.CreateError("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] {
Format
});
}
} catch (System.Exception ex) {
error = ex;
}
}
}
public void Close() {
// A non-connector exception is wrapped, keeping only its message.
if (error != null) {
if (error is ConnectorException) {
throw (ConnectorException) error;
}
throw new ConnectorException("", StringUtil.GetMessage(error));
}
// Content type ending in "/Products" gives "Products" here when the feed had no title.
if (this.entitySetName == null && contentType != null) {
this.entitySetName = ODataFormatter.GetLastSegment(contentType);
}
if (entityTypeName == null) {
entityTypeName = this.entitySetName;
}
SchemaInfo2 schema;
SchemaNode2 node;
SchemaEntryComparer entry;
ItemList<SchemaEntryComparer> entries;
if (isJson) {
foreach (FeedProperty property in properties) {
// Only single-valued samples were stored, so other properties get Edm.String from the fallback in
// ToEdmType.
int typeCode = EdmTypeMapper.GetTypeCode(jsonTypes.GetValue(property.Name));
property.EdmType = ToEdmType(typeCode);
}
potentialXpath = jsonReader.GetPotentialXpath();
}
schema = new SchemaInfo2();
node = new SchemaNode2();
node.Label = entityTypeName;
node.Members = properties;
node.MemberMap = propertyMap;
entry = new SchemaEntryComparer();
entry.SortKey = this.entitySetName;
entry.Identifier = entityTypeName;
if (potentialXpath != null) {
entry.Options.Put("feedpotentialxpath", potentialXpath);
}
entry.Node = node;
// The type is keyed by entityTypeName and the set by entitySetName, which are the same when no
// category term was seen.
schema.EntityTypes.Put(entityTypeName, node);
schema.EntitySets.Put(this.entitySetName, entry);
entries = new ItemList<SchemaEntryComparer>();
entries.Add(entry);
schema.EntitySetList = entries;
result.Entries.Add(schema);
}
public void OnDocumentEnd() {
}
public void VisitExpression(IStreamContext context) {
}
public void VisitExpressionList(ItemList2<DataRow2> rows) {
// Round-trips the first row through XML to get a readable ODataEntryReader.
ODataEntryDocument document = new ODataEntryDocument("anonymous", true, false);
document.LoadXml(((ODataEntryReader) rows.Get(0)).ToXml(), true);
DataRow2 row = new ODataEntryReader(document);
ObjectList sortedProperties = new ObjectList();
ObjectList sortKeys = new ObjectList();
foreach (string name in row.GetNames()) {
// Skips reader helper columns ("_", "EntitySet", "CategoryTerm"), annotations containing "@",
// names already collected, and names that have "name_" sub-columns.
if (!StringUtil.EqualsIgnoreCase(name, "_") && !name.Contains("@") && !StringUtil.EqualsIgnoreCase(name, "EntitySet") && !StringUtil.EqualsIgnoreCase(name, "CategoryTerm") && !propertyMap.ContainsKey(name) && row.FindNames(name + "_*").Length == 0) {
FeedProperty property = new FeedProperty();
property.Name = name;
if (this.isXml) {
property.EdmType = StringUtil.DefaultIfEmpty(row.GetString(name + "@type"), "Edm.String");
} else if (isJson) {
property.IsInferred = true;
// Multi-valued JSON fields store no sample, so Close types them as Edm.String.
if (row.GetValueCount(name) == 1) {
jsonTypes.Put(name, row.GetString(name));
}
}
// With sorting, properties are ordered by column ordinal rather than by the order GetNames returns
// them.
if (sortColumns) {
sortedProperties.Add(property);
sortKeys.Add(row.GetOrdinal(name));
} else {
properties.Add(property);
}
propertyMap.Put(name, property);
}
}
if (sortColumns && sortedProperties.Count() > 0) {
foreach (object item in StringUtil.SortBy(sortedProperties, sortKeys)) {
properties.Add((FeedProperty) item);
}
}
if (this.isXml) {
string categoryTerm = row.GetStringAt("CategoryTerm", 0);
if (entityTypeName == null && !StringUtil.IsNullOrEmpty(categoryTerm)) {
if (categoryTerm.Contains(".")) {
// A term such as "NS.Product" gives "Product".
entityTypeName = StringUtil.Split(categoryTerm, ".")[1];
} else {
entityTypeName = categoryTerm;
}
}
if (this.entitySetName == null && !StringUtil.IsNullOrEmpty(row.GetStringAt("EntitySet", 0))) {
this.entitySetName = row.GetStringAt("EntitySet", 0);
}
}
}
static RecordReader CreateXmlReader(IStreamContext context, IExpressionVisitor collector) {
RecordReader reader = new RecordReader(context);
reader.SetLowerCaseNames(true);
reader.SetCollector(collector);
// With a limit of 1, VisitExpressionList reads only rows.Get(0).
reader.SetMaxItems(1);
reader.SetLowerCaseOnKeys(false);
reader.SetOutputMode(!StringUtil.IsNullOrEmpty(context.GetProperty("CollectionFormat")) ? context.GetProperty("CollectionFormat") : "xml");
ArgumentList paths = new ArgumentList();
// These map the feed title and the entry category term to the helper columns EntitySet and
// CategoryTerm.
paths.Add("/feed/title", "EntitySet");
paths.Add("/feed/entry/category@term", "CategoryTerm");
reader.SetupWithRoot(paths, "/feed/entry/content/properties", true);
return reader;
}
static JsonFeedFilter CreateJsonReader(IStreamContext context, IOrderVisitor collector) {
JsonFeedFilter reader = new JsonFeedFilter(context);
reader.SetLowerCaseNames(true);
reader.SetCollector(collector);
reader.SetMaxItems(1);
reader.SetLowerCaseOnKeys(false);
reader.SetIncludeEmptyRepeats(false);
reader.SetNestingDepth(3);
reader.SetOutputMode(!StringUtil.IsNullOrEmpty(context.GetProperty("CollectionFormat")) ? context.GetProperty("CollectionFormat") : "json");
// Path capturing is switched on only for the odataadoListViews operation.
reader.SetCapturing(StringUtil.EqualsIgnoreCase(context.GetParameters().GetString("_op"), "odataadoListViews"));
ItemList2<string> paths = new ItemList2<string>();
paths.Add("/json/value");
string xpath = context.GetProperty("FeedPotentialXpath");
// A configured path that differs from "/json/value" is read as well.
if (!StringUtil.IsNullOrEmpty(xpath) && !StringUtil.EqualsIgnoreCase(xpath, "/json/value")) {
paths.Add(xpath);
}
reader.ConfigureReader((ArgumentList) null, paths, true);
return reader;
}
static string ToEdmType(int typeCode) {
if (typeCode == 11) {
return "Edm.Int32";
}
if (typeCode == 12) {
return "Edm.Int64";
}
if (typeCode == 10) {
return "Edm.Int16";
}
if (typeCode == 3) {
return "Edm.Boolean";
}
// Codes 15 and 8 both give Edm.Double; any code not listed gives Edm.String.
if (typeCode == 15 || typeCode == 8) {
return "Edm.Double";
}
if (typeCode == 7) {
return "Edm.Decimal";
}
if (typeCode == 17) {
return "Edm.Time";
}
if (typeCode == 6) {
return "Edm.DateTime";
}
if (typeCode == 5) {
return "Edm.Date";
}
if (typeCode == 1) {
return "Edm.Binary";
}
return "Edm.String";
}
}
}
