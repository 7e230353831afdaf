/*
 * Implements MAKEDATE(year, dayOfYear). Years 0 to 69 become 2000 to 2069, and years 70 to 99
 * become 1900 to 1999. A null argument, a day below 1, or a year outside 0 to 9999 gives null, as
 * does a date past 9999-12-31.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal class MakeDateFunction:SqlFunctionBase {
public MakeDateFunction ():base("MAKEDATE",5,2,2) {
}
public override object Evaluate(FunctionEvaluationContext context,object[] args) {
ValidateArgCount(args);
if (IsNullValue(args[0]) || IsNullValue(args[1])) {
return null;
}
int year=StringUtil2.z((string)(""+args[0]),-1);
int dayOfYear=StringUtil2.z((string)(""+args[1]),-1);
if (dayOfYear<1 || year<0 || year>9999) {
return null;
}
if (year<70) {
year+=2000;
}
if (year>=70 && year<=99) {
year+=1900;
}
DateValue maxDate=new DateValue(9999,12,31);
DateValue date=new DateValue(year,1,1);
if (dayOfYear-1>maxDate.DifferenceIn(date,0)) {
return null;
}
date.AddDays(dayOfYear-1);
return date;
}
}
}
