/*
 * Formatter that tests whether the attribute value names an existing directory. It returns the
 * first parameter or "true" when it does, and the second parameter or "false" when it does not.
 */
namespace DataAccess{

	internal class DirectoryExists:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			var ifexist = pars != null && pars.Length != 0 ? pars[0] : "true";
			var ifnotexist = pars != null && pars.Length > 1 ? pars[1] : "false";

			// All three checks must pass: a non-empty value, StringUtil.HJ and StringUtil.C. A
			// null or empty value goes straight to ifnotexist, so pars {"yes"} with a missing
			// directory returns "false".
			if ( !StringUtil.IsNullOrEmpty(val) && StringUtil.HJ(val) && StringUtil.C(val) ) {
				return ifexist;
			}
			return ifnotexist;
		}
	}
}
