/*
 * Implements LEFT, which returns the first count characters of the text. A null argument gives
 * null, a negative count raises an error, and a count past the end returns the whole text.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LeftFunction2:SqlFunctionBase {
public LeftFunction2 ():base("LEFT",16,2,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0]) || IsNullValue(args[1])) {
return null;
}
string text=Converter.GetValueAsString(args[0],null);
int count=-1;
count=Converter.GetValueAsInt(args[1],0);
if (count<0) {
throw ErrorMessages.CreateException("Function",ErrorMessages.FormatMessage("The count value requires a positive number.",new object[0]));
}
return StringHelper.e(text,0,System.Math.Min(text.Length,count));
}
}
}
