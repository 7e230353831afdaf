/*
 * Computes a mod-10 check digit over the digits of the attribute value with GS1-128 weighting.
 * "GS1-128" is the only accepted type and is also the default when no argument is given. An empty
 * value returns "", and any other type name throws.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Schema;
 
 

namespace SqlFunctions
{
	class ChecksumFormatter : AttributeFormatterBase, TableLoader
	{
		#region Member Functions (3)
		public string DescribeChecksum()
		{
			return "<mirorel:info title='[rss:attr | checksum([type])]' desc='Returns the checksum of the attribute value and the type specified by the parameter.'>"
				+ "<ns prefix=Math             name=http://formatters.example/formatters/math />"
				+ "<input name='type' desc='The optional checksum type to calculate the specified attribute value. Default is GS1-128.' default='GS1-128'/>"
				+ "<output desc='Result of checksum the specified parameter type to the attribute value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			int type = 0;
			if (args != null && args.Length != 0)
			{
				if (StringUtil2.EqualsIgnoreCase("GS1-128", args[0]))
				{
					type = 0;
				}
				else
					throw new ProviderException("checksum", "Unknown checksum type: " + args[0] + ".");
			}
			int value = 0;
			if (type == 0)
			{
				// Weights count from the right: the last character and every second one to its
				// left get weight 3, the rest weight 1, and a character that does not parse counts
				// as 0. For "123": (3+1)*3 + 2 = 14, so the digit is 10 - 4 = 6.
				for (int i = input.Length - 1; i >= 0; i -= 2)
					value += StringUtil2.ParseInt(StringHelper.Substring(input, i, i + 1), 0);
				value *= 3;
				for (int i = input.Length - 2; i >= 0; i -= 2)
					value += StringUtil2.ParseInt(StringHelper.Substring(input, i, i + 1), 0);
				value = 10 - value%10;
			}
			// The final modulo turns 10, which occurs when the sum is already a multiple of 10,
			// into 0, so the output stays a single digit.
			return StringUtil2.IntToString(value%10);
		}
		#endregion
	}
}
