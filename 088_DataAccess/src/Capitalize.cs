using System;

namespace DataAccess
{
	internal class Capitalize : FormatterBase, IFormatter // capitalize
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='The attribute value with its first letter capitalized.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (StringUtil.IsNullOrEmpty(value))
			{
				return "";
			}
			char first = value[0];
			// A non-letter first character is kept as is; e.g. "hello World" becomes "Hello World"
			// and "1abc" stays "1abc".
			if (char.IsLetter(first))
			{
				first = char.ToUpper(first);
			}
			return first.ToString() + StringSlicer.Substring(value, 1);
		}
	}
}
