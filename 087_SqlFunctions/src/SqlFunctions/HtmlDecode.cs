/*
 * Returns an empty string for a null or empty value, otherwise the value decoded by
 * StringUtil2.HtmlDecode.
 */
namespace SqlFunctions 
{
	class HtmlDecode : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of HTML decoding.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			if (StringUtil2.IsNullOrEmpty(attrval))
				return "";

			return StringUtil2.HtmlDecode(attrval);
    }

	}
}
