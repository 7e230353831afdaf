/*
 * Implements REPLICATE by calling TextBuilder.oS with the string once per count and returning the
 * builder's text.
 */
using System;
namespace SqlFunctions
{
	internal class ReplicateFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set two parameters.");
			}
			// A null string gives an empty string rather than null, before the count is even
			// parsed.
			if (a[0] == null)
			{
				return "";
			}
			int count = 0;
			try
			{
				count = int.Parse(a[1]);
			}
			catch (Exception)
			{
				// A count that is not an integer is an error, while a zero or negative count
				// returns null below.
				throw LocalizedMessages.CreateException("replicate", "You must provide a positive number for the repeat count.");
			}
			if (count < 1)
			{
				return null;
			}
			var stringBuilder = new TextBuilder();
			string text = a[0];
			// RoundFunction2 builds its decimal format by calling this Invoke with "0" and its
			// decimal count.
			while (count > 0)
			{
				stringBuilder.oS(text);
				count--;
			}
			return stringBuilder.ToString();
		}
	}
}
