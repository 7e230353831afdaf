/*
 * Implements JSON_MIN, which mirrors JSON_MAX but keeps the smallest value. Navigator paths expand
 * each "[x]" recursively over array items, return 0.0 when no numeric leaf exists, and give null
 * on a logged failure. With JSON text, ExpandPaths supplies the values, and the smallest parsed
 * double is returned, or null when nothing is usable.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class JsonMinFunction:SqlFunctionBase {
public JsonMinFunction ():base("JSON_MIN",8,1,2) {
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
// With only one argument the path is null before it is normalized.
string path=values.Length>1?values[1]:null;
try {
path=JsonCountFunction.NormalizePath(path);
return GetMinValue(navigator,path);
}
catch (System.Exception ex) {
IDataConnection connection=context.GetConnection();
if (connection!=null) {
ILogger logger=connection.GetLogger();
if (logger!=null) {
logger.Log(3,"[2|Q-Id]\t[FUNC|Errmsg] ","{0}: {1}",new string[]{"JSON_MIN",ProviderException2.GetExceptionMessage(ex)});
}
}
return null;
}
}
 else {
ObjectList items=JsonSumFunction.ExpandPaths(values);
object min=null;
foreach (string item in items) {
// Null or empty items are skipped. A value that fails to convert raises a "not a numeric" error.
if (!StringUtil2.ge(item)) {
try {
double number=Converter.GetValueAsDouble(item,0.0d);
if (min==null) {
min=number;
}
 else if (number<(double)min) {
min=number;
}
}
catch (System.Exception ) {
throw ErrorMessages.CreateException("Function",ErrorMessages.FormatMessage("The value {0} is not a numeric.",new object[]{item}));
}
}
}
return min;
}
}
private static double GetMinValue(JsonNavigator navigator,string path) {
object min=FindMin(navigator,path);
if (min==null) {
return 0.0d;
}
return (double)min;
}
private static object FindMin(JsonNavigator navigator,string path) {
// A path with no "[x]" is a leaf, and it counts only when its text passes the numeric test.
if (!path.Contains("[x]")) {
if (!navigator.d(path)) {
return null;
}
((IJsonNavigator )navigator).G(path);
if (StringUtil2.gw(navigator.O())) {
return StringUtil2.j(navigator.O(),0.0d);
}
return null;
}
object min=null;
int length=path.Length;
int marker=path.IndexOf("[x]");
// The path is split at its first "[x]" only. Later ones stay in the suffix and are expanded by the
// recursive call for each item index.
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
object value=FindMin(navigator,itemPath.ToString());
if (value!=null) {
if (min==null) {
min=value;
}
 else if ((double)value<(double)min) {
min=value;
}
}
}
return min;
}
}
}
