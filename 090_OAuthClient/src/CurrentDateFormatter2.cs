/*
 * Provides CURRENT_DATE. Evaluate accepts zero or one argument and returns the result of calling
 * nQp on DateParser.E() with that argument as the format, or with "G" when no argument is given.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CurrentDateFormatter2 : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length > 1)
			{
				throw SqlErrors.Y("current_date", "You must set one parameter.", System.Array.Empty<object>());
			}
			// The format text is passed on unchanged. The Info description lists standard
			// specifiers such as "d" or "s", and also custom patterns such as MM/dd/yy.
			return DateParser.E().nQp(args != null && args.Length != 0 ? args[0] : "G");
		}
	}
}
