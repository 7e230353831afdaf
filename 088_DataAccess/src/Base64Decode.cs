using System;

namespace DataAccess
{
	internal class Base64Decode : FormatterBase, IFormatter // base64decode
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title = '[rss:attr | base64decode()]' desc='Converts the attribute value to a base 64 decoded string.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='The result of base 64 decoding.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// An empty or null input yields "", which avoids decoding nothing.
			if (StringUtil.IsNullOrEmpty(value))
			{
				return "";
			}
			return StringUtil.DecodeBase64(value);
		}
	}
}
