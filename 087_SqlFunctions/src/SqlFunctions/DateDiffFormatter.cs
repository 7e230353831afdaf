/*
 * Returns the difference between the date in the attribute value and a second date as a whole
 * number. The first argument chooses the unit, the second gives the other date (default now), and
 * the third is the input format both share. The interval name is mapped to a unit code that
 * DateValue.DifferenceIn consumes, and errors become ProviderExceptions.
 */
using System;

namespace SqlFunctions
{
	class DateDiffFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDateDiff()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/>"
				+ "<input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/>"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The difference between the two dates.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				string interval	= "Minute";
				string inputFormat	= null;
				DateValue other	= DateValue.Now();
				if (args != null)
				{
					if (args.Length != 0)
						interval = StringUtil2.ValueOrDefault(args[0], "Minute");
					// The input format is read before the date argument because ParseFormat needs
					// it to parse args[1].
					if (args.Length > 2)
						inputFormat = args[2];
					if (args.Length > 1)
						other		= DateValue.ParseFormat(args[1], inputFormat);
				}
				// Names match case-insensitively and map to codes 0 to 4, from day to millisecond.
				// Any other name, "year" and "month" included, leaves -1, which goes to
				// DifferenceIn unchanged.
				interval = interval.ToLower();
				int unit = -1;
				if (interval.Equals("day"))
					unit = 0;
				else if (interval.Equals("hour"))
					unit = 1;
				else if (interval.Equals("minute"))
					unit = 2;
				else if (interval.Equals("second"))
					unit = 3;
				else if (interval.Equals("millisecond"))
					unit = 4;
				// The attribute date is the receiver and the other date the argument, so the sign
				// follows DifferenceIn's convention for that order. An unparseable attribute value
				// falls back to the current time.
				return StringUtil2.LongToString(StringUtil2.ParseDate(input, DateValue.Now(), inputFormat).DifferenceIn(other, unit));
			}
			catch (System.Exception ex)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
		}

		#endregion
	}
}
