/*
 * Implements LOCATE(search, text[, start]), whose positions start at 1.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LocateFunction:SqlFunctionBase {
public LocateFunction ():base("LOCATE",11,2,3) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0]) || IsNullValue(args[1])) {
return null;
}
string position;
string search=Converter.GetValueAsString(args[0],null);
string text=Converter.GetValueAsString(args[1],null);
if (args.Length==2) {
position=indexOfFormatter.Format(text,new string[]{search});
}
 else {
// A one-based start is passed to the formatter as zero-based, so a start of 1 becomes 0.
int start=Converter.GetValueAsInt(args[2],0)-1;
position=indexOfFormatter.Format(text,new string[]{search,start+""});
}
// The +1 turns the result back to one-based. A formatter result that does not convert gives -1 + 1
// = 0.
return Converter.GetValueAsInt(position,-1)+1;
}
private static IndexOfFormatter indexOfFormatter=new IndexOfFormatter();
}
}
