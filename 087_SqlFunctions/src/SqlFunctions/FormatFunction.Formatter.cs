/*
 * Implements FORMAT with two arguments by trying interpretations in order. The value is first
 * treated as a date and formatted with DateValue. If that fails, it is treated as an
 * invariant-culture decimal and formatted with decimal.ToString. When neither parse works, the
 * value is returned unchanged.
 */
using System;
using System.Globalization;
namespace SqlFunctions.Formatters // the FORMAT formatter of the script functions, beside the SQL function FORMAT of FormatFunction.cs
{
	internal class FormatFunction : FunctionBase, TableLoader
	{
		public FormatFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date format.' req='true'/><output desc='The formatted string.'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args == null || args.Length != 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "Two parameters are required.");
			}
			string value = args[0];
			string format = args[1];
			try
			{
				return DateValue.Parse(value).Format(format);
			}
			catch (Exception)
			{
			}
			// Reached when parsing or formatting as a date threw any exception. NumberStyles.Any
			// accepts signs, thousands separators and currency symbols in the invariant culture,
			// so "1,234.5" parses.
			decimal number = new decimal();
			if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
			{
				// The format string is applied with the current culture, not the invariant one
				// used for parsing.
				return number.ToString(format);
			}
			return value;
		}
	}
}
