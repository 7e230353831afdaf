/*
 * Implements LOG10, the base-10 logarithm. A null argument gives null, and NullIfNotFinite handles
 * zero, which gives -Infinity, and negatives, which give NaN.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class Log10Function2:SqlFunctionBase {
public Log10Function2 ():base("LOG10",8,1,1) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0])) {
return null;
}
double value=Converter.GetValueAsDouble(args[0],1d);
return NullIfNotFinite(System.Math.Log10(value));
}
}
}
