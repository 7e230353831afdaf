/*
 * Returns the extension of the path in the attribute value, or "" for an empty value.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileExtensionFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileExtension()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc=\"The extension of the file; i.e., '.htm'.\"/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			// Path.GetExtension includes the leading dot and takes only the last one, so
			// "a/b.tar.gz" gives ".gz". A path without an extension gives "".
			return System.IO.Path.GetExtension(input);
		}
		#endregion
	}
}
