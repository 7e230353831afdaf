/*
 * Returns the second parameter (default true) when GlobMatcher.IsMatch accepts the attribute value
 * against the pattern in the first parameter, and the third parameter (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IfMatches : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
			string IfMatch = "true";
			string IfNotMatch = "false";

      // The pattern is required; without it a ProviderException is thrown before any matching
      // happens.
      if (secondaryAttrVals.Length < 1)
        throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");

      // The result strings are optional and positional, so a not-match string can only be given
      // after a match string.
      if (secondaryAttrVals.Length > 1)
				IfMatch = secondaryAttrVals[1];
			if (secondaryAttrVals.Length > 2)
				IfNotMatch = secondaryAttrVals[2];

			bool result = GlobMatcher.IsMatch(attrval, secondaryAttrVals[0]);

			if (result == false) {
				return IfNotMatch;
			}

			return IfMatch;
		}

	}
}
