using System;

namespace DataAccess
{
	internal class Base64Encode : FormatterBase, IFormatter // base64encode
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 encoded string.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='The result of base 64 encoding.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// An empty or null input yields "" and is not encoded.
			if (StringUtil.IsNullOrEmpty(value))
			{
				return "";
			}
			return StringUtil.EncodeBase64(value);
		}
	}
}
