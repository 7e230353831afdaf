/*
 * Implements the count formatter, which counts non-overlapping occurrences of the first argument
 * in the attribute value, each search resuming just past the previous match.
 */
using System;

namespace DataAccess
{
	internal class Count2 : FormatterBase, IFormatter // count
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "You must set at least one parameter.");
			}
			string search = args[0];
			int count = 0;
			int start = 0;
			int found;
			// An empty or null search string stops the loop at once and gives 0; e.g. "aaaa"
			// searched for "aa" counts 2, because the second search starts at index 2.
			while (!StringUtil.IsNullOrEmpty(search) && (found = value.IndexOf(search, start)) != -1)
			{
				start = found + search.Length;
				count++;
			}
			return StringUtil.FormatInt(count);
		}
	}
}
