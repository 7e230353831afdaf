/*
 * Returns today's date, without the time of day, moved back one month. It takes no arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal class LastMonthFunction:SqlFunctionBase {
public LastMonthFunction ():base("LAST_MONTH",6,0,0) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
DateValue now=DateValue.Now();
DateValue date=new DateValue(now.GetYear(),now.GetMonth(),now.GetDay());
date.AddMonths(-1);
return date;
}
}
}
