/*
 * Formatter that returns the creation time of the file named by the attribute value, formatted by
 * DateTimeValue.XOr with "s", or empty for empty input.
 */
namespace DataAccess{
using System.IO;

	internal class FileCreationTime:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The creation time of a file.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			// FileInfo.CreationTime is in local time.
			var fileinfo = new FileInfo(val);
			return new DateTimeValue(fileinfo.CreationTime).XOr("s");
		}
	}
}
