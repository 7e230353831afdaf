/*
 * Implements LOWER: a null argument stays null, and otherwise the string is lower-cased with
 * ToLower, which follows the current culture's casing rules.
 */
using System;
namespace SqlFunctions
{
	internal class LowerFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Exactly one argument is required; zero or two raise the same error.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException("lower", "You must set one parameter.");
			}
			if (a[0] == null)
			{
				return null;
			}
			return a[0].ToLower();
		}
	}
}
