/*
 * Implements LEN, which returns the length of the argument's string form, or null for a null
 * argument.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LenFunction:SqlFunctionBase {
public LenFunction ():base("LEN",11,1,1) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0])) {
return null;
}
string text=Converter.GetValueAsString(args[0],null);
if (StringUtil2.ge(text)) {
return 0;
}
return text.Length;
}
}
}
