/*
 * Wraps whole-word, case-insensitive occurrences of a keyword in a yellow-background span and
 * leaves the rest of the attribute value unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions 
{
	class HighlightKeyword : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></mirorel:info>";
		}

      public override string Format(string attrval, string[] secondaryAttrVals) {
		if (secondaryAttrVals.Length < 1)
			throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");

		// A null or empty keyword returns the value untouched.
		if (StringUtil2.IsNullOrEmpty(secondaryAttrVals[0]))
			return attrval;

		// Each match is replaced by the keyword as typed, not the matched text, so keyword 'cat'
		// turns 'Cat' into a highlighted 'cat'. The '$' is doubled so Regex.Replace does not read
		// it as a group reference.
		string Replacement = "<span style='background-color:#FFFF00'>" + StringUtil2.HtmlEncode(secondaryAttrVals[0], false).Replace("$", "$$") + "</span>";
        string FindWord = @"\b" + StringUtil2.EscapeRegex(secondaryAttrVals[0]) + @"\b";

        return Regex.Replace(attrval, FindWord, Replacement, RegexOptions.IgnoreCase);
	}

	}
}
