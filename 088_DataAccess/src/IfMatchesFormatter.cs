/*
 * Tests the attribute value with WildcardMatcher.MatchesCore against the first parameter and
 * returns "true" or "false", or the caller's replacements given as the second and third
 * parameters.
 */
using System;
namespace DataAccess {
	internal class IfMatchesFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='value'      desc='The value that will be compared with the attribute value.' required='true' />" + "<input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />" + "<input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />" + "<output desc='The result of the match.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			var ifMatch = "true";
			var ifNotMatch = "false";
			// The first parameter is required; an empty parameter array throws a ProviderException
			// naming the formatter.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set at least one parameter.");
			}
			if (parameters.Length > 1) {
				ifMatch = parameters[1];
			}
			if (parameters.Length > 2) {
				ifNotMatch = parameters[2];
			}
			string result;
			// For parameters [p, yes, no], the result is "yes" when MatchesCore(value, p) is true
			// and "no" otherwise.
			if (!WildcardMatcher.MatchesCore(value, parameters[0])) {
				result = ifNotMatch;
			}else {
				result = ifMatch;
			}
			return result;
		}
	}
}
