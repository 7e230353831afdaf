/*
 * Returns the last day of the quarter of the given date (default now), after an optional shift by
 * whole quarters.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LdQuarterFunction:SqlFunctionBase {
public LdQuarterFunction ():base("LDQUARTER",6,1,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue date=Converter.GetValueAsMIRORELDateTime(args[0],DateValue.Now());
if (args.Length>=2) {
int quarters=Converter.GetValueAsInt(args[1],0);
date.AddMonths(quarters*3);
}
// Moves to the quarter's third month. For May: 2 - (4 % 3) = 1, so it moves to June.
date.AddMonths(2-(date.GetMonth()-1)%3);
return new DateValue(date.GetYear(),date.GetMonth(),date.GetDaysInMonth());
}
}
}
