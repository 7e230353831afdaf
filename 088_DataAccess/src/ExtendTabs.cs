/*
 * Formatter that replaces every tab in the attribute value with a fixed run of spaces. The run
 * length comes from the first parameter, or is 8 when there is none.
 */
namespace DataAccess{
using System;

	internal class ExtendTabs:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			int width = 8;
			string spaces = "";

			if ( pars!=null && pars.Length!=0 ) {
				// StringUtil.Kh gets 8 as its second argument, matching the default width.
				width=StringUtil.Kh(pars[0], 8);
			}

			// Each tab becomes exactly width spaces, not padding to the next tab stop: width 4
			// turns "a\tb" into "a    b". A width of 0 or less leaves spaces empty, so tabs are
			// deleted.
			for ( var i = 0 ; i < width ; i++ ) {
				spaces += " ";
			}

			return val.Replace("\t",spaces);
		}
	}
}
