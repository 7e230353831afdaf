using System;

namespace DataAccess
{
	internal class DateDiff : FormatterBase, IFormatter // compare
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=\"http://www.formatlib.example/formatters/date\" /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			try
			{
				// The current time is the comparison date when no date argument is given or it is
				// empty.
				DateTimeValue other = DateTimeValue.Now();
				string inputFormat = null;
				if (args != null)
				{
					// The input format is read first because parsing the date argument needs it.
					if (args.Length > 1)
					{
						inputFormat = args[1];
					}
					if (args.Length != 0 && !StringUtil.IsNullOrEmpty(args[0]))
					{
						other = DateTimeValue.Parse(args[0], inputFormat);
					}
				}
				// The sign comes from CompareTo of the other date against the attribute date, so a
				// later attribute date is negative. An unparsable or empty attribute value falls back to now.
				return StringUtil.FormatInt(other.CompareTo(StringUtil.ParseDateTime(value, DateTimeValue.Now(), inputFormat)));
			}
			catch (Exception ex)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), StringUtil.GetMessage(ex));
			}
		}
	}
}
