/*
 * Implements the UPPER function: the single argument is upper-cased with string.ToUpper, which
 * follows the current culture, and a null argument stays null.
 */
using System;

namespace DataAccess
{
	internal class Upper : FunctionBase2, IFormatter // UPPER
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=\"SqlString        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			if (args.Length != 1)
			{
				// Any argument count other than one raises an ErrorFactory error.
				throw ErrorFactory.Create("upper", "You must set one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			return args[0].ToUpper();
		}
	}
}
