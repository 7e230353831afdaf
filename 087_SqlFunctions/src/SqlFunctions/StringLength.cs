/*
 * Returns the attribute value's length formatted by StringUtil2.FormatInt, treating null like
 * empty as 0. Length counts UTF-16 units, so a surrogate-pair character counts as 2.
 */
using System;


namespace SqlFunctions 
{
	class StringLength : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The number of characters.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
      if(StringUtil2.IsNullOrEmpty(attrval)) {
        return StringUtil2.FormatInt(0);
      }
      return StringUtil2.FormatInt(attrval.Length);
    }

	}
}
