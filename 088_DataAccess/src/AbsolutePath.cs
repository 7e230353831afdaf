/*
 * Formatter that resolves the attribute value to an absolute path by passing it to
 * PathResolver.Resolve and then through StringUtil.Hp. A null or empty value gives an empty string
 * without resolving anything.
 */
namespace DataAccess{

	internal class AbsolutePath:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The fully qualified location path.'/></mirorel:info>";
		}
		
		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			return StringUtil.Hp(PathResolver.Resolve(val));
		}
	}
}
