/*
 * Returns the last day of the month of the given date (default now), after an optional shift by a
 * number of months.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LdMonthFunction:SqlFunctionBase {
public LdMonthFunction ():base("LDMONTH",6,1,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue date=Converter.GetValueAsMIRORELDateTime(args[0],DateValue.Now());
if (args.Length>=2) {
int months=Converter.GetValueAsInt(args[1],0);
date.AddMonths(months);
}
return new DateValue(date.GetYear(),date.GetMonth(),date.GetDaysInMonth());
}
}
}
