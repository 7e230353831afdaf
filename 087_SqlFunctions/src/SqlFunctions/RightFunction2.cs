/*
 * Implements RIGHT, taking the last count characters of a string. A null string gives null.
 */
using System;
namespace SqlFunctions
{
	internal class RightFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 2)
			{
				throw LocalizedMessages.CreateException("right", "You must set two parameters.");
			}
			if (a[0] == null)
			{
				return null;
			}
			string text = a[0];
			// count stays -1 when int.Parse throws, so null or non-numeric counts get the same
			// error as negative ones.
			int count = -1;
			try
			{
				count = int.Parse(a[1]);
			}
			catch (Exception)
			{
			}
			if (count < 0)
			{
				throw LocalizedMessages.CreateException("right", "You must provide a positive number for the characters to count.");
			}
			// Math.Max keeps the start at 0, so a count larger than the text asks for 0..Length.
			// For example, "abc" with 2 gives start 1 and end 3.
			return StringHelper.e(text, Math.Max(0, text.Length - count), text.Length);
		}
	}
}
