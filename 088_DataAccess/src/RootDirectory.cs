/*
 * Formatter that returns StringUtil.HR applied to the path in the attribute value, and an empty
 * string for null or empty input without calling HR.
 */
namespace DataAccess{
	internal class RootDirectory:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The root directory path.'/></mirorel:info>";
		}

		
		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			return StringUtil.HR(val);
		}
	}
}
