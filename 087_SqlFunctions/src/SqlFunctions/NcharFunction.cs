/*
 * Implements NCHAR, turning an integer code into the single UTF-16 character with that code.
 */
using System;
namespace SqlFunctions
{
	internal class NcharFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			// A null code returns the NUL character "\0", not null.
			if (a[0] == null)
			{
				return "\0";
			}
			// code stays -1 when parsing fails, so text that is not an integer gets the null
			// result below.
			int code = -1;
			try
			{
				code = int.Parse(a[0]);
			}
			catch (Exception)
			{
			}
			// Accepted codes are 0 through 65535, the full char range. For example, 65 gives "A"
			// and 70000 gives null.
			if (code < 0 || code > 65535)
			{
				return null;
			}
			return ((char)code).ToString();
		}
	}
}
