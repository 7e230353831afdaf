/*
 * Implements LOWER, which returns the argument's string form in lower case, or null for a null
 * argument.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LowerFunction2:SqlFunctionBase {
public LowerFunction2 ():base("LOWER",16,1,1) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0])) {
return null;
}
return Converter.GetValueAsString(args[0],"").ToLower();
}
}
}
