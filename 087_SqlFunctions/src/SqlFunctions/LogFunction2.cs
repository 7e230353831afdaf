/*
 * Implements LOG, the natural logarithm, by dividing by Log(e). A null argument gives null, and
 * non-finite results go through NullIfNotFinite.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LogFunction2:SqlFunctionBase {
public LogFunction2 ():base("LOG",8,1,1) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0])) {
return null;
}
double value=Converter.GetValueAsDouble(args[0],1d);
double logBase=2.718281828459045d;
return NullIfNotFinite(System.Math.Log(value)/System.Math.Log(logBase));
}
}
}
