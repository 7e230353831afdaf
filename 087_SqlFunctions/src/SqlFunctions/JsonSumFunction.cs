/*
 * Implements JSON_SUM. It also provides ExpandPaths, which JSON_MAX and JSON_MIN use to pick array
 * item values out of JSON text. With a navigator argument, SumPath adds every leaf reached by
 * expanding "[x]" markers, and missing leaves count as zero. With JSON text, the values from
 * ExpandPaths are summed, and the result is null when no value was non-null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class JsonSumFunction:SqlFunctionBase {
public JsonSumFunction ():base("JSON_SUM",8,1,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
JsonNavigator navigator=null;
ValidateArgCount(args);
string[] values=new string[args.Length];
for (int index=0; index<args.Length; index++){
object arg=args[index];
if (index==0 && arg is JsonNavigator ) {
navigator=(JsonNavigator )arg;
}
 else {
values[index]=Converter.GetValueAsString(arg,null);
}
}
if (navigator!=null) {
// Without a path argument an empty path is normalized.
string path=values.Length>1 ? values[1] : "";
try {
path=JsonCountFunction.NormalizePath(path);
return SumPath(navigator,path);
}
catch (System.Exception ex) {
IDataConnection connection=context.GetConnection();
if (connection!=null) {
ILogger logger=connection.GetLogger();
if (logger!=null) {
logger.Log(3,"[2|Q-Id]\t[FUNC|Errmsg] ","{0}: {1}",new string[]{"JSON_SUM",ProviderException2.GetExceptionMessage(ex)});
}
}
return null;
}
}
 else {
ObjectList items=ExpandPaths(values);
object total=null;
double sum=0.0d;
foreach (object item in items) {
if (item!=null) {
string text=(string)item;
try {
sum+=StringUtil2.j(text,0.0d);
}
catch (System.Exception ) {
throw ErrorMessages.CreateException("Function",ErrorMessages.FormatMessage("The value {0} is not a numeric.",new object[]{text}));
}
// total becomes non-null only after the first non-null item is added.
total=sum;
}
}
return total;
}
}
public static ObjectList ExpandPaths(string[] args) {
try {
string json=args[0];
if (StringUtil2.ge(json)) {
return new ObjectList();
}
string path="";
if (args.Length>=2) {
path=args[1];
}
bool jsonPathSyntax=false;
// A path not starting with "/" uses JSONPath-style indices, which are zero-based. Slash paths use
// one-based indices (see the position below).
if (!path.StartsWith("/")) {
jsonPathSyntax=true;
}
if (path.StartsWith("$")) {
path=StringHelper.Y(path,1);
}
TextBuilder basePath=new TextBuilder();
TextBuilder suffixPath=new TextBuilder();
string indexSpec="";
basePath.oS("/json/");
int open=path.IndexOf("[");
int close=path.IndexOf("]");
// Only the first bracket pair is used. Dots become slashes: "items[x].price" gives prefix "items",
// suffix "/price" and spec "x".
if (open!=-1 && close!=-1) {
string prefix=StringHelper.e(path,0,open).Replace('.','/');
basePath.oS(prefix);
if (!prefix.EndsWith("/") && prefix.Length>0) {
basePath.oS("/");
}
string rest=StringHelper.Y(path,close+1).Replace('.','/');
if (!rest.StartsWith("/") && rest.Length>0) {
suffixPath.oS("/");
}
suffixPath.oS(rest);
indexSpec=StringHelper.e(path,open+1,close);
}
 else {
string prefix=path.Replace('.','/');
basePath.oS(prefix);
if (!prefix.EndsWith("/") && prefix.Length>0) {
basePath.oS("/");
}
}
bool allItems=false;
bool isRange=false;
int rangeStart=-1;
int rangeEnd=-1;
try {
if (indexSpec.Length>0) {
// "a..b" is an inclusive range, and a missing end gives -1, meaning no upper bound. An "x" spec
// takes all items, as does a path without brackets.
int rangeSeparator=indexSpec.IndexOf("..");
if (rangeSeparator>-1) {
isRange=true;
rangeStart=StringUtil2.z(StringHelper.e(indexSpec,0,rangeSeparator),-1);
rangeEnd=StringUtil2.z(StringHelper.Y(indexSpec,rangeSeparator+2),-1);
}
 else if (StringHelper.n(indexSpec,"x")) {
allItems=true;
}
 else {
rangeStart=StringUtil2.z(indexSpec,-1);
}
}
 else {
allItems=true;
}
}
catch (ProviderException ex) {
throw ErrorMessages.CreateException("Function",ErrorMessages.FormatMessage("Invalid path :{0}, {1}.",new object[]{path,ProviderException2.GetExceptionMessage(ex)}));
}
JsonParser parser=new JsonParser(null,new object());
parser.SetBuildTree(true);
parser.Write(json);
parser.SetOneBased(jsonPathSyntax);
ObjectList items=new ObjectList();
JsonNode2 arrayNode=parser.Select(basePath.ToString());
if (arrayNode!=null) {
for (int count=arrayNode.ChildCount(), i=0; i<count; i++){
// Example: for "$.a[1]" the position equals i, so the second item matches. For "/a[1]" the
// position is i + 1, so the first item matches.
int position=(jsonPathSyntax ? i : i+1);
bool include=false;
if (isRange) {
if (position>=rangeStart && (position<=rangeEnd || rangeEnd==-1)) {
include=true;
}
}
 else if (allItems) {
include=true;
}
 else if (position==rangeStart) {
include=true;
}
if (include) {
string value=null;
JsonNode2 node=parser.Select(basePath.ToString()+"["+position+"]"+suffixPath.ToString());
if (node!=null) {
value=node.GetValue();
}
// A selected item without a value node adds null, which keeps the list aligned with the items.
items.Add(value);
}
}
}
return items;
}
catch (System.Exception ex) {
throw ErrorMessages.CreateException("Function",ProviderException2.GetExceptionMessage(ex));
}
}
private static double SumPath(JsonNavigator navigator,string path) {
// A leaf path that does not exist adds 0.0. An existing leaf is converted with a default of 0.0.
if (!path.Contains("[x]")) {
if (!navigator.d(path)) {
return 0.0d;
}
((IJsonNavigator )navigator).G(path);
return StringUtil2.j(navigator.O(),0.0d);
}
double sum=0.0d;
int length=path.Length;
int marker=path.IndexOf("[x]");
// The split is at the first "[x]". The recursion expands later markers for each item index of the
// prefix array.
string prefix=StringHelper.e(path,0,marker);
string suffix=StringHelper.e(path,marker+"[x]".Length,length);
((IJsonNavigator )navigator).G(prefix);
for (int count=navigator.X(), i=0; i<count; i++){
TextBuilder itemPath=new TextBuilder();
itemPath.oS(prefix);
itemPath.oS("[");
itemPath.oS((object)i);
itemPath.oS("]");
itemPath.oS(suffix);
sum+=SumPath(navigator,itemPath.ToString());
}
return sum;
}
}
}
