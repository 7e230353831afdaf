/*
 * Formatter that returns the size of the file named by the attribute value, as decimal text, or
 * empty for empty input.
 */
namespace DataAccess{
using System.IO;

	internal class FileSize:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The size of the file.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			// FileInfo.Length is in bytes and throws FileNotFoundException when the file does not
			// exist.
			var fileinfo = new FileInfo(val);
			return "" + fileinfo.Length;
		}
	}
}
