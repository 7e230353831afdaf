using System;

namespace DataAccess
{
	internal class ArrayFind : IFormatter // arrayfind
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must set one parameter.");
			}
			for (int i = 0; i < values.Length; i++)
			{
				// string.Equals is ordinal and case-sensitive, and null elements are skipped; e.g.
				// ["a", "b", "b"] searching "b" returns 2.
				if (values[i] != null && values[i].Equals(args[0]))
				{
					return StringUtil.FormatInt(i + 1);
				}
			}
			return StringUtil.FormatInt(-1);
		}
	}
}
