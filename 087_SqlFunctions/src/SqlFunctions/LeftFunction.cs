/*
 * Implements LEFT, returning the first count characters of a string. A null string gives null.
 */
using System;
namespace SqlFunctions
{
	internal class LeftFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 2)
			{
				throw LocalizedMessages.CreateException("left", "Two parameters are required.");
			}
			if (a[0] == null)
			{
				return null;
			}
			string text = a[0];
			// count stays -1 when int.Parse throws, so a null or non-numeric count gets the same
			// error as a negative one.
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
				throw LocalizedMessages.CreateException("left", "The count value requires a positive number.");
			}
			// Math.Min caps the end passed to StringHelper.e at the text length, so a count of 10
			// on "abc" asks for 0..3.
			return StringHelper.e(text, 0, Math.Min(text.Length, count));
		}
	}
}
