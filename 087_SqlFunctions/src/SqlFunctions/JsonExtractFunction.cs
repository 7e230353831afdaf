/*
 * Implements JSON_EXTRACT, which takes JSON text, or a navigator object in the first slot, plus a
 * path, and returns the matching value as text. When a navigator is passed, the path is rewritten
 * to a "$." or "/Json" form and ReadFromNavigator reads it recursively, turning arrays and objects
 * into text. Otherwise the path is turned into a slash-separated step list and cached in a static
 * table. The JSON is then fed to a navigator that calls back OnStartToken, OnScalarValue and
 * OnEndValue, and these build a JsonNode3 tree in root. FindValue walks that tree step by step.
 * The instance fields carry this parse state between Evaluate and the callbacks.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal partial class JsonExtractFunction:SqlFunctionBase, IJsonParserHandler, IJsonHandler {
private JsonNavigator navigator=null;
private string path;
private JsonNode3 root;
private string scalarValue;
private JsonNode3 currentNode;
/// <summary>
/// Kind recorded by OnScalarValue for the latest scalar and read by OnEndValue when it stores that
/// scalar.
/// </summary>
private int valueKind=JsonNodeKind<JsonNode3>.x;
public JsonExtractFunction ():base("JSON_EXTRACT",16,2,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
string[] values=new string[args.Length];
for (int index=0; index<args.Length; index++){
object arg=args[index];
// A navigator in the first slot takes the place of JSON text, and values[0] then stays null.
if (index==0 && arg is JsonNavigator ) {
navigator=(JsonNavigator )arg;
}
 else {
values[index]=Converter.GetValueAsString(arg,null);
}
}
if (values.Length<2) {
throw ErrorMessages.CreateException("Function",ErrorMessages.FormatMessage("You must set at least two parameters.",new object[0]));
}
string json=values[0];
path=values[1];
if (navigator!=null) {
string navigatorPath=path;
// A dotted path such as "a.b" becomes "$.a.b", and a slashed path such as "a/b" becomes
// "/Json/a/b". A path with neither separator is passed on unchanged.
if (!navigatorPath.StartsWith("$") && !navigatorPath.StartsWith("/json")) {
TextBuilder builder=null;
if (navigatorPath.IndexOf('.')>=0) {
builder=new TextBuilder("$");
if (navigatorPath[0]!='.') {
builder.oS(".");
}
builder.oS(navigatorPath);
navigatorPath=builder.ToString();
}
 else if (navigatorPath.IndexOf('/')>=0) {
builder=new TextBuilder("/Json");
if (navigatorPath[0]!='/') {
builder.oS('/');
}
builder.oS(navigatorPath);
navigatorPath=builder.ToString();
}
}
try {
return ReadFromNavigator(navigator,navigatorPath);
}
catch (System.Exception ex) {
IDataConnection connection=context.GetConnection();
if (connection!=null) {
ILogger logger=connection.GetLogger();
if (logger!=null) {
logger.Log(3,"[2|Q-Id]\t[FUNC|Errmsg] ","{0}: {1}",new string[]{"JSON_EXTRACT",ProviderException2.GetExceptionMessage(ex)});
}
}
return null;
}
finally {
// Clearing the field stops a later call from taking the text branch with a leftover navigator.
navigator=null;
}
}
if (json==null) {
return json;
}
// The cache is static and shared by all instances, so writes take the lock and check again before
// converting.
if (!pathCache.ContainsKey(path)) {
lock (cacheLock) {
if (!pathCache.Contains(path)) {
string source=path;
if (source.StartsWith("$")) {
source=StringHelper.Y(path,1);
}
 else if (source.StartsWith("x.")) {
source=StringHelper.Y(path,1);
}
 else if (source.StartsWith("/json")) {
source=StringHelper.Y(path,5);
}
if (source.StartsWith("/")) {
source=StringHelper.Y(source,1);
}
TextBuilder xpath=new TextBuilder("/");
bool inBrackets=false;
TextBuilder bracketContent=new TextBuilder();
char previous='/';
for (int pos=0; pos<source.Length; pos++){
if (source[pos]=='.') {
if (inBrackets) {
bracketContent.oS(".");
}
 else if (xpath.L(xpath.P()-1)!='/') {
xpath.oS("/");
}
}
 else if (source[pos]=='[') {
inBrackets=true;
}
 else if (inBrackets && source[pos]=='\'') {
}
 else if (source[pos]==']') {
inBrackets=false;
string content=bracketContent.ToString();
// A quoted key becomes a plain step: "$['a']" turns into "/a".
if (previous=='\'') {
xpath.oS(content);
}
 else if (StringUtil2.Qk(content) || content.StartsWith("last()") || content.StartsWith("@") || content.Equals("*")) {
xpath.oS("[").oS(bracketContent).oS("]");
}
 else {
xpath.oS(content);
}
bracketContent=new TextBuilder();
}
 else if (inBrackets) {
bracketContent.oS(source[pos]);
}
 else {
xpath.oS(source[pos]);
}
previous=source[pos];
}
// A path that yields no steps, such as "$", gets a "*" step so FindValue has something to match.
if (xpath.ToString().Equals("/")) {
xpath.n(0);
xpath.oS("/*");
}
pathCache.Put(path,xpath.ToString());
}
}
}
// root and currentNode must be cleared first, because OnStartToken creates a new root only while
// currentNode is null.
root=null;
currentNode=null;
navigator=new JsonNavigator((IJsonParserHandler)this);
navigator.e(false);
navigator.m("CacheContent=False");
navigator.m("FireEventsOnBrackets=True");
navigator.G(json);
if (root==null) {
return null;
}
// The cached path is lowercased because OnStartToken stores property names in lower case, which
// makes matching case-insensitive.
string[] steps=StringUtil2.ox(pathCache.Get(path).ToLower(),true,"/");
string result=null;
try {
result=FindValue(root,steps,0);
}
catch (ProviderException ) {
return null;
}
finally {
navigator=null;
}
if (result==null) {
return null;
}
return result;
}
private string FindValue(JsonNode3 node,string[] steps,int depth) {
if (steps==null || steps.Length==0 || depth>steps.Length) {
return null;
}
string result=null;
string name=steps[depth];
string index="";
if (name.IndexOf('[')>=0) {
try {
index=StringHelper.e(name,name.IndexOf('[')+1,name.IndexOf(']')).ToLower().Trim();
if (index.StartsWith("last()")) {
index=StringUtil2.oT(index," ","");
// After "last()" only a minus offset is accepted, as in "last()-2".
if (index.Length>6 && index[6]!='-') {
throw new ProviderException("JSON_EXTRACT","Invalid index value specified.");
}
}
name=StringHelper.e(name,0,name.IndexOf('['));
}
catch (System.Exception ) {
throw new ProviderException("JSON_EXTRACT","Invalid index value specified.");
}
}
// At the first step, a "*" on an array root, or an index with no name, applies the index to the
// root itself.
if (depth==0 && ((name.Equals("*") && node.k()==JsonNodeKind<JsonNode3>.m) || (name.Length==0 && index.Length>0))) {
node=SelectIndex(node,index);
if (steps.Length==1) {
return NodeToString(node);
}
string childResult=FindValue(node,steps,depth+1);
if (childResult!=null) {
result=(result!=null ? result+childResult : childResult);
}
return result;
}
bool found=false;
for (int i=0; !found && i<node.P().L(); i++) {
// Objects inside an array are searched at the same depth, and their results are joined with
// commas.
if (node.k()==JsonNodeKind<JsonNode3>.m && node.P().H(i).k()==JsonNodeKind<JsonNode3>.C) {
if (result!=null && result.Length>0) {
result+=",";
}
string itemResult=FindValue(node.P().H(i),steps,depth);
if (itemResult!=null) {
result=(result!=null ? result+itemResult : itemResult);
}
}
 else if (name.Equals(node.P().H(i).X()) || name.Equals("*")) {
// found ends the loop at the first child whose name matches or at the first child for "*".
found=true;
node=node.P().H(i);
node=SelectIndex(node,index);
if (depth==steps.Length-1) {
return NodeToString(node);
}
string childResult=FindValue(node,steps,depth+1);
if (childResult!=null) {
result=(result!=null ? result+childResult : childResult);
}
}
}
return result;
}
private JsonNode3 SelectIndex(JsonNode3 node,string index) {
// An index of "*" leaves the node unchanged.
if (StringUtil2.ge(index) || index.Equals("*")) {
return node;
}
int position=-1;
if (index.StartsWith("last()")) {
// Example: "last()-1" on 5 children gives 4 - 1 = 3.
position=node.P().L()-1;
if (index.Length>6) {
try {
position-=StringUtil2.gU(StringHelper.Y(index,7));
}
catch (System.Exception ) {
throw new ProviderException("JSON_EXTRACT","Invalid index value specified.");
}
}
}
 else {
try {
position=StringUtil2.gU(index);
}
catch (System.Exception ) {
throw new ProviderException("JSON_EXTRACT","Invalid index value specified.");
}
}
// A position past the last child is rejected as an invalid index.
if (position>=node.P().L()) {
throw new ProviderException("JSON_EXTRACT","Invalid index value specified.");
}
return node.BF(position);
}
private string NodeToString(JsonNode3 node) {
string text=null;
if (node.k()==JsonNodeKind<JsonNode3>.n) {
if (text==null) {
text="";
}
text+=node.H();
return text;
}
if (node.k()==JsonNodeKind<JsonNode3>.C) {
if (text==null) {
text="";
}
TextBuilder builder=new TextBuilder();
node.i("",builder,false);
text+=builder.ToString();
return text;
}
if (node.k()==JsonNodeKind<JsonNode3>.m) {
if (text==null) {
text="";
}
if (node.P().L()>0) {
// An array whose first item is a scalar is joined as raw values with commas and no spaces. Any
// other array is serialized whole.
if (node.BF(0).k()==JsonNodeKind<JsonNode3>.n) {
foreach (JsonNode3 child in node.P()) {
if (text.Length>0) {
text+=",";
}
text+=child.H();
}
}
 else {
TextBuilder builder=new TextBuilder();
node.i("",builder,false);
text+=builder.ToString();
}
}
return text;
}
return null;
}
private string ReadFromNavigator(JsonNavigator reader,string nodePath) {
if (!reader.d(nodePath)) {
return null;
}
((IJsonNavigator )reader).G(nodePath);
int type=reader.s();
if (type==1) {
TextBuilder builder=new TextBuilder();
builder.oS("[");
bool first=true;
// Type code 1 is rendered as "[a, b]", with each item read recursively at nodePath[i].
for (int count=reader.X(), i=0; i<count; i++){
if (first) {
first=false;
}
 else {
builder.oS(", ");
}
((IJsonNavigator )reader).G(nodePath);
string itemPath=nodePath+"["+i+"]";
string item=ReadFromNavigator(reader,itemPath);
builder.oS(item);
}
builder.oS("]");
return builder.ToString();
}
if (type==2) {
return reader.O();
}
if (type==0) {
TextBuilder builder=new TextBuilder();
builder.oS("{");
bool first=true;
for (int count=reader.X(), i=0; i<count; i++){
if (first) {
first=false;
}
 else {
builder.oS(", ");
}
((IJsonNavigator )reader).G(nodePath);
string key=reader.c(i);
// Type code 0 is rendered as {"key": value}, with each child read at the current path plus
// ['key'].
string childPath=reader.H()+"['"+key+"']";
string child=ReadFromNavigator(reader,childPath);
builder.oS("\"").oS(key).oS("\": ").oS(child);
}
builder.oS("}");
return builder.ToString();
}
// Type codes 2 to 5 return the navigator's text directly. Any other code throws.
if (type==3 || type==5 || type==4) {
return reader.O();
}
throw new ProviderException("JSON_EXTRACT","Unsupported json type");
}
public  void OnScalarValue(string token) {
// Surrounding quotes are stripped, and the kind records whether the scalar was quoted.
if (token[0]=='"' && token[token.Length-1]=='"') {
valueKind=JsonNodeKind<JsonNode3>.s;
token=StringHelper.e(token,1,token.Length-1);
}
 else {
valueKind=JsonNodeKind<JsonNode3>.x;
}
scalarValue=StringUtil2.oh(token);
}
public  void OnEndValue(string token) {
try {
if (StringUtil2.ge(token)) {
// A scalar with no closing token becomes an unnamed value child of currentNode, as with array
// elements.
currentNode.BN(new JsonNode3(JsonNodeKind<JsonNode3>.n,"",scalarValue,valueKind));
}
 else {
switch (token) {
case "}":
// A closing brace moves up only when the parent is an array, so the next object in that array is
// added to the array.
if (currentNode.e()!=null && currentNode.e().k()==JsonNodeKind<JsonNode3>.m) {
currentNode=currentNode.e();
}
break;
default:
if (!token.Equals("}") && !token.Equals("]")) {
// Any other closing token stores the scalar on the property node that OnStartToken created, then
// moves back to its parent.
currentNode.BW(valueKind);
currentNode.Bq(scalarValue);
currentNode=currentNode.e();
}
break;
}
}
}
catch (ProviderException ) {
}
}
public  void OnStartToken(string token) {
try {
if (currentNode==null) {
// The first token creates the root object named "json".
root=new JsonNode3(JsonNodeKind<JsonNode3>.C,"json","");
currentNode=root;
}
 else {
if (token.Equals("[")) {
currentNode.BB(JsonNodeKind<JsonNode3>.m);
}
 else if (token.Equals("{")) {
// A "{" inside an array starts a new anonymous object item. Elsewhere it marks the current
// property as an object.
if (currentNode.k()==JsonNodeKind<JsonNode3>.m) {
JsonNode3 item=new JsonNode3(JsonNodeKind<JsonNode3>.C);
item.BU(currentNode);
currentNode.BN(item);
currentNode=item;
}
 else {
currentNode.BB(JsonNodeKind<JsonNode3>.C);
}
}
 else {
// Any other token is a property name. It is lowercased, added as a child, and becomes the current
// node.
JsonNode3 child=new JsonNode3(JsonNodeKind<JsonNode3>.n,token.ToLower());
child.BU(currentNode);
currentNode.BN(child);
currentNode=child;
}
}
}
catch (ProviderException ) {
}
}
public  void OnWarning(int code,string message) {
}
public  void OnComment(string text) {
}
public  void OnEndOfInput(string text) {
}
public  void OnDocumentStart() {
}
public  void OnDocumentEnd() {
}
private static object cacheLock=new object();
private static TypedHashtable<string,string> pathCache=new TypedHashtable<string,string>();
}
}
