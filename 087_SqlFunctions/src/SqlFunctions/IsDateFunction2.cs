/*
 * Implements ISDATE. It returns "1" when the first argument parses as a date, using
 * DateValue.ParseFormat when a format is given and DateValue.Parse otherwise. It returns "0" for a
 * null, empty or unparsable value.
 */
using System;
namespace SqlFunctions
{
	internal class IsDateFunction2 : FunctionBase, TableLoader
	{
		public IsDateFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>";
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
			string date = args[0];
			string format = "";
			if (args.Length > 1)
			{
				format = args[1];
			}
			// A null or empty date is answered before any parsing, so it never reaches the parse
			// calls.
			if (date == null || date.Length <= 0)
			{
				return "0";
			}
			string result = "0";
			// The parsed DateValue is discarded. Only whether parsing throws decides the result,
			// and any exception type counts as invalid.
			try
			{
				if (format != null && format.Length > 0)
				{
					DateValue.ParseFormat(date, format);
				}
				else
				{
					DateValue.Parse(date);
				}
				result = "1";
			}
			catch (Exception)
			{
				result = "0";
			}
			return result;
		}
	}
}
