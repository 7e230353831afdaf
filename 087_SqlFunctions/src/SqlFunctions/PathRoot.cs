/*
 * Returns the root of the path in the attribute value as computed by StringUtil2.GetPathRoot, or
 * an empty string when the value is null or empty.
 */
using System.IO;


namespace SqlFunctions {
  class PathRoot : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The root directory path.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			if (StringUtil2.IsNullOrEmpty(attrval))
				return "";

			return StringUtil2.GetPathRoot(attrval);
		}

  }
}
