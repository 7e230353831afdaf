/*
 * Formatter that returns the last write time of the file named by the attribute value, formatted
 * by DateTimeValue.XOr with "s", or empty for empty input.
 */
namespace DataAccess{
using System.IO;

	internal class FileLastWriteTime:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The last modification time of a file.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			// FileInfo.LastWriteTime is in local time.
			var fileinfo = new FileInfo(val);
			return new DateTimeValue(fileinfo.LastWriteTime).XOr("s");
		}
	}
}
