/*
 * Implements the checksum formatter, which computes a GS1-128 check digit. Digits are summed from
 * the right, with odd positions weighted by three and even positions by one, and the result is
 * what brings the sum up to the next multiple of ten.
 */
using System;

namespace DataAccess
{
	internal class Checksum : FormatterBase, IFormatter // checksum
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | checksum([type])]' desc='Returns the checksum of the attribute value and the type specified by the parameter.'><ns prefix=\"Math            \" name=\"http://www.formatlib.example/formatters/math\" /><input name='type' desc='The optional checksum type to calculate the specified attribute value. Default is GS1-128.' default='GS1-128'/><output desc='Result of checksum the specified parameter type to the attribute value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (StringUtil.IsNullOrEmpty(value))
			{
				return "";
			}
			int type = 0;
			// GS1-128 is the only accepted type and is matched case-insensitively; any other type
			// raises ProviderException.
			if (args != null && args.Length != 0)
			{
				if (StringUtil.EqualsIgnoreCase("GS1-128", args[0]))
				{
					type = 0;
				}
				else
				{
					throw new ProviderException("checksum", "Unknown checksum type: " + args[0] + ".");
				}
			}
			int sum = 0;
			if (type == 0)
			{
				for (int i = value.Length - 1; i >= 0; i -= 2)
				{
					// Each character is parsed on its own, and a non-digit counts as zero.
					sum += StringUtil.ParseInt(StringSlicer.Substring(value, i, i + 1), 0);
				}
				sum *= 3;
				for (int i = value.Length - 2; i >= 0; i -= 2)
				{
					sum += StringUtil.ParseInt(StringSlicer.Substring(value, i, i + 1), 0);
				}
				sum = 10 - sum % 10;
			}
			// The final modulo turns 10 into 0; e.g. "123" gives (3+1)*3 + 2 = 14, then 10 - 4 =
			// 6.
			return StringUtil.FormatInt(sum % 10);
		}
	}
}
