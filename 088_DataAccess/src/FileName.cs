/*
 * Formatter that returns the file-name part of the path in the attribute value, including its
 * extension.
 */
namespace DataAccess{
using System.IO;

	internal class FileName:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The name of the file including the file extension.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			// Empty input, and any value for which StringUtil.HJ holds, yields "". Otherwise
			// Path.GetFileName keeps the text after the last separator: "dir/page.htm" gives
			// "page.htm".
			if ( StringUtil.IsNullOrEmpty(val) || StringUtil.HJ(val) ) {
				return "";
			}

			return Path.GetFileName(val);
		}
	}
}
