/*
 * Returns the week of the year for a date argument, or null for null. It uses the current
 * culture's calendar, where week 1 contains January 1 and weeks start on Sunday.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class WeekFunction : SqlFunctionBase
	{
		public WeekFunction() : base("WEEK", 11, 1, 1)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			DateValue date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new DateValue());
			// With CalendarWeekRule.FirstDay, if January 1 falls on a Saturday it alone is week 1,
			// and January 2 starts week 2.
			return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.GetDateTime(), System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
		}
	}
}
