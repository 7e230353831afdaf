using System;

namespace DataAccess
{
	internal class Center : FormatterBase, IFormatter // center
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must set one parameter.");
			}
			char fill = ' ';
			if (args.Length > 1)
			{
				// Only the first character of the second argument is used as the fill.
				fill = args[1][0];
			}
			// A non-numeric width parses as zero, which leaves the value unpadded.
			long width = StringUtil.ParseInt(args[0], 0);
			if (value.Length < width)
			{
				string padding = "";
				long missing = width - value.Length;
				for (int i = 0; i < missing / 2L; i++)
				{
					padding += fill.ToString();
				}
				// An odd shortfall puts the extra fill on the left; e.g. "ab" at width 5 with '*'
				// gives missing 3 and padding "*", so the result is "**ab*".
				value = padding + ((missing - missing / 2L != missing / 2L) ? (fill.ToString() ?? "") : "") + value + padding;
			}
			return value;
		}
	}
}
