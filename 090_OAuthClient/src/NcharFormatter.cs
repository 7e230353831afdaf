/*
 * Implements NCHAR: it turns an integer code into the single UTF-16 character with that code.
 */
using System;


using MelmeTro;

namespace OAuthClient {
	internal class NcharFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set one parameter.");
			}
			// A null argument gives a string holding one NUL character, not null.
			if (args[0] == null)
			{ return "\0"; }
			int code = -1;
			try {
				code = Int32.Parse(args[0]);
			} catch (Exception) {
			}
			// If parsing fails, code stays -1. That, and any value outside 0 to 65535, returns
			// null, because only that range fits in a char; NCHAR(65) gives "A".
			if (code < 0 || code > 65535)
			{ return null; }
			return ((char)code).ToString();
		}
	}
}
