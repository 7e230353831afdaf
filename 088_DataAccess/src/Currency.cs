using System;
using System.Globalization;

namespace DataAccess
{
	internal class Currency : FormatterBase, IFormatter // currency
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			int digits = 2;
			if (args != null && args.Length != 0)
			{
				// The first argument sets the fraction digit count; a non-numeric value falls back
				// to 2.
				digits = StringUtil.ParseInt(args[0], 2);
			}
			BigNumber number = DecimalHelper.ParseDecimal(value, BigNumber.Zero);
			NumberFormatter formatter = NumberFormatter.GetCurrencyInstance(new CultureInfo("en-US", false));
			// A negative count skips both setters and leaves the formatter's own fraction settings
			// in place.
			if (digits >= 0)
			{
				formatter.SetMinimumFractionDigits(digits);
				formatter.SetMaximumFractionDigits(digits);
			}
			return formatter.Format(number);
		}
	}
}
