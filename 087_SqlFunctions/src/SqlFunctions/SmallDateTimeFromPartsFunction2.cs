/*
 * Implements SMALLDATETIMEFROMPARTS. Five integer arguments for year, month, day, hour and minute
 * are parsed one by one, each with its own error message. They are combined into a DateValue with
 * zero seconds, formatted as "yyyy-MM-dd HH:mm:ss", so the seconds field comes from that fixed
 * zero.
 */
using System;
namespace SqlFunctions
{
	internal class SmallDateTimeFromPartsFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Exactly five arguments are required; there is no default for any part.
			if (a.Length != 5)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set five parameters.");
			}
			int year;
			// int.Parse throws for null, empty or non-integer text, and each such failure becomes
			// a message naming the part. Only the syntax is checked here; whether the numbers form
			// a valid date and time is left to DateValue.
			try
			{
				year = int.Parse(a[0]);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(a[1]);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(a[2]);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Day is not a valid value.");
			}
			int hour;
			try
			{
				hour = int.Parse(a[3]);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(a[4]);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Minutes is not a valid value.");
			}
			// Seconds are passed as 0, since this function takes no seconds argument.
			var date = new DateValue(year, month, day, hour, minute, 0);
			return date.Format("yyyy-MM-dd HH:mm:ss");
		}
	}
}
