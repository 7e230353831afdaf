/*
 * Implements LTRIM by passing its one argument to a shared TrimLeadingFormatter with no extra
 * options.
 */
using System;
namespace SqlFunctions
{
	internal class LeftTrimFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Exactly one argument is accepted. No null check is made here, so a null goes to the
			// formatter as is.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			return LeftTrimFunction.trimFormatter.Format(a[0], new string[0]);
		}

		/// <summary>
		/// Static, so one formatter instance is shared by every call.
		/// </summary>
		private static TrimLeadingFormatter trimFormatter = new TrimLeadingFormatter();
	}
}
