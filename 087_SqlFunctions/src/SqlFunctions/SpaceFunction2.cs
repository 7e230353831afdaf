/*
 * Implements SPACE, returning a string of count spaces built by repeated concatenation.
 */
using System;
namespace SqlFunctions
{
	internal class SpaceFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			// A null count gives an empty string.
			if (a[0] == null)
			{
				return "";
			}
			// A count that int.Parse rejects stays 0. Zero or negative counts skip the loop, so
			// both give an empty string.
			int count = 0;
			try
			{
				count = int.Parse(a[0]);
			}
			catch (Exception)
			{
			}
			string text = "";
			while (count > 0)
			{
				text += " ";
				count--;
			}
			return text;
		}
	}
}
