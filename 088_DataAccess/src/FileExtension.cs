/*
 * Formatter that returns the file extension of the path in the attribute value, or empty for empty
 * input.
 */
namespace DataAccess{
using System.IO;

	internal class FileExtension:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			// Path.GetExtension keeps the leading dot: "a/b.htm" gives ".htm", and a name without
			// an extension gives "".
			return Path.GetExtension(val);
		}
	}
}
