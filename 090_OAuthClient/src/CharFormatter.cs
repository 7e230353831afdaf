/*
 * Provides CHAR, which turns one integer argument from 0 to 255 into the single character with
 * that code.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CharFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw new MelmeTro.MIRORELException("CHAR", SqlErrors.c("You must set one parameter.", System.Array.Empty<object>()));
			}
			// A null argument is answered with a one-character string holding U+0000, not with
			// null.
			if (args[0] == null)
			{
				return "\0";
			}
			int code = -1;
			// Any failure of int.Parse, such as non-numeric text or overflow, is swallowed and
			// leaves code at -1. The range test below then returns null: "65" gives "A", while
			// "300" and "x" give null.
			try
			{
				code = int.Parse(args[0]);
			}
			catch (System.Exception)
			{
			}
			if (code >= 0 && code <= 255)
			{
				return ((char)code).ToString() ?? "";
			}
			return null;
		}
	}
}
