/*
 * Returns today's date, without the time of day, moved back seven days. It takes no arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LastWeekFunction:SqlFunctionBase {
public LastWeekFunction ():base("LAST_WEEK",6,0,0) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue now=DateValue.Now();
DateValue date=new DateValue(now.GetYear(),now.GetMonth(),now.GetDay());
date.AddDays(-7);
return date;
}
}
}
