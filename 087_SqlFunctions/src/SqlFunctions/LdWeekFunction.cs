/*
 * Returns the end of the week of the given date (default now), optionally moved by whole weeks.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LdWeekFunction:SqlFunctionBase {
public LdWeekFunction ():base("LDWEEK",6,1,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue date=Converter.GetValueAsMIRORELDateTime(args[0],DateValue.Now());
// Adds 6 minus the day-of-week value, so a day whose value is 6 is left unchanged.
date.AddDays(7-(date.GetDayOfWeek()+1));
if (args.Length>=2) {
date.AddDays(7*Converter.GetValueAsInt(args[1],0));
}
return new DateValue(date.GetYear(),date.GetMonth(),date.GetDay());
}
}
}
