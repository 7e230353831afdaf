/*
 * HTML-encodes the attribute value with StringUtil2.HtmlEncode and turns null or empty input into
 * an empty string.
 */
using System;


namespace SqlFunctions {
  class HtmlEncode : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			if (StringUtil2.IsNullOrEmpty(attrval))
				return "";

			// Only a first parameter equal to true in any letter case, such as TRUE, enables space
			// escaping. Any other text, no parameter or a null array leaves it off.
			if (secondaryAttrVals != null && secondaryAttrVals.Length != 0)
				return StringUtil2.HtmlEncode(attrval, (secondaryAttrVals[0].ToLower().Equals("true")));

      return StringUtil2.HtmlEncode(attrval,false);
    }

  }
}
