using System;

namespace DataAccess
{
	internal class CapitalizeAll : FormatterBase, IFormatter // capitalizeall
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='The attribute value with the first letter of all words capitalized.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (StringUtil.IsNullOrEmpty(value))
			{
				return "";
			}
			TextBuffer buffer = new TextBuffer();
			char[] chars = value.ToCharArray();
			// The flag stays set across non-letters until a letter consumes it, so "2z" becomes
			// "2Z".
			bool capitalizeNext = true;
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (capitalizeNext && char.IsLetter(c))
				{
					buffer.Append(char.ToUpper(c));
					capitalizeNext = false;
				}
				else
				{
					buffer.Append(c);
				}
				// Space, period, newline, carriage return and double quote set the flag again;
				// e.g. "x.y 2z" becomes "X.Y 2Z", while tabs and hyphens do not set it.
				switch (c)
				{
				case ' ':
				case '.':
				case '\n':
				case '\r':
				case '"':
					capitalizeNext = true;
					break;
				}
			}
			return buffer.ToString();
		}
	}
}
