/*
 * Implements MONTH by passing the date text to a shared MonthFormatter. Parsing, the null case and
 * the result format are all left to that formatter.
 */
using System;
namespace SqlFunctions
{
	internal class MonthFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException("MONTH", "You must set one parameter.");
			}
			return MonthFunction.monthFormatter.Format(a[0], new string[0]);
		}

		/// <summary>
		/// A single static instance is shared across calls.
		/// </summary>
		private static MonthFormatter monthFormatter = new MonthFormatter();
	}
}
