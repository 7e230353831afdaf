/*
 * Implements LTRIM, which returns the argument's string form, converted with a null default, after
 * passing it through StringUtil2.oD.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LtrimFunction:SqlFunctionBase {
public LtrimFunction ():base("LTRIM",16,1,1) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
return StringUtil2.oD(Converter.GetValueAsString(args[0],null));
}
}
}
