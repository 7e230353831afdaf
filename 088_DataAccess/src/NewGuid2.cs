/*
 * Formatter that returns the string from StringUtil.S(). Every hyphen in that string is removed
 * unless the first parameter, read by StringUtil.Id with false as its second argument, is true.
 */
namespace DataAccess{
using System;
	
	internal class NewGuid2:FormatterBaseTwo, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			bool includeslashes = false;

			if ( pars != null && pars.Length != 0 ) {
				includeslashes = StringUtil.Id(pars[0], false);
			}
			var rv = StringUtil.S();
			
			// Hyphens are removed by default; only a first parameter that StringUtil.Id reads as
			// true keeps them.
			if ( !includeslashes ) {
				rv=rv.Replace("-","");
			}

			return rv;
		}
	}
}
