/*
 * Formatter that tests whether the attribute value ends with the first parameter. It returns the
 * second parameter or "true" on a match, and the third parameter or "false" otherwise. The first
 * parameter is required.
 */
namespace DataAccess{
using System;

	internal class EndsWith:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( pars.Length < 1 ) {
				throw new ProviderException( StringUtil.iH(this), "You must set at least one parameter.");
			}
	
			// The true and false results default to the literal strings "true" and "false" when
			// their positions are missing.
			string iftrue = pars != null && pars.Length > 1 ? pars[1] : "true";
			string iffalse = pars != null && pars.Length > 2 ? pars[2] : "false";
		
			// string.EndsWith(string) compares by the current culture. For val "report.txt", pars
			// {".txt"} returns "true" and pars {".TXT"} returns "false".
			if ( !val.EndsWith(pars[0]) ) {
				return iffalse;
			}
			
			return iftrue;
		}
	}
}
