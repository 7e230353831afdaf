/*
 * Returns today's date, without the time of day, moved back one year. It takes no arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LastYearFunction:SqlFunctionBase {
public LastYearFunction ():base("LAST_YEAR",6,0,0) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue now=DateValue.Now();
DateValue date=new DateValue(now.GetYear(),now.GetMonth(),now.GetDay());
date.AddYears(-1);
return date;
}
}
}
