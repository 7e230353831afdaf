/*
 * Counts the non-overlapping occurrences of the first argument in the attribute value and returns
 * the count as a string. One argument is required.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class CountFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeCount()
		{
			return "<mirorel:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='substring' desc='The substring to search for in the attribute value.' required='true' />"
				+ "<output desc='The number of occurrences of the substring.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");
			}
			string substring = args[0];
			int count = 0;
			int position = 0;
			// The search resumes just past each match, so "aaaa" with "aa" gives 2, not 3. A null
			// or empty substring skips the loop and yields "0", which also keeps a zero-length
			// match from looping forever.
			while (!StringUtil2.IsNullOrEmpty(substring) && (position = input.IndexOf(substring, position)) != -1)
			{
				position += substring.Length;
				count++;
			}
			return StringUtil2.IntToString(count);
		}
		#endregion
	}
}
