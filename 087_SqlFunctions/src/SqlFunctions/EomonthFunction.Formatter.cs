/*
 * Implements EOMONTH. The start date is parsed into a DateValue and an optional integer month
 * offset is applied. The last day of the resulting month is returned as yyyy-MM-dd. A parse
 * failure in either argument becomes a localized exception naming this function.
 */
using System;
namespace SqlFunctions
{
	internal class EomonthFunction : FunctionBase, TableLoader
	{
		public EomonthFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "At least one parameter is required.");
			}
			if (args.Length > 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set two parameters.");
			}
			string startDate = args[0];
			string monthsText = "";
			if (args.Length > 1)
			{
				monthsText = args[1];
			}
			// Stays 0 when month_to_add is absent or empty, so the start date's own month is used.
			int monthsToAdd = 0;
			if (startDate == null || startDate.Length <= 0)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "The value for start_date is not a valid date.");
			}
			DateValue date = null;
			// Any parse failure, whatever its exception type, is reported as an invalid
			// start_date.
			try
			{
				date = DateValue.Parse(startDate);
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "The value for start_date is not a valid date.");
			}
			try
			{
				if (monthsText != null && monthsText.Length > 0)
				{
					monthsToAdd = int.Parse(monthsText);
				}
			}
			catch (Exception)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "The value for month_to_add must be an integer.");
			}
			// Moves one month past the target month, because day 1 of that month minus one day is
			// the target's last day. Example: with offset 2 and a start date in month 3, the date
			// moves to month 6. Day 1 of month 6 is built, and stepping back one day gives the
			// last day of month 5.
			date.AddMonths(monthsToAdd + 1);
			DateValue lastDay = new DateValue(date.GetYear(), date.GetMonth(), 1);
			lastDay.AddDays(-1);
			return lastDay.Format("yyyy-MM-dd");
		}
	}
}
