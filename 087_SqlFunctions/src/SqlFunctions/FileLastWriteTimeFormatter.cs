/*
 * Returns the last modification time of the file named by the attribute value, formatted with the
 * "s" specifier, or "" for an empty value.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileLastWriteTimeFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileLastWriteTime()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The last modification time of a file.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			// Wrapping the time in a DateValue sends it through the same specifier handling the
			// date formatters use. Exceptions from FileInfo propagate uncaught.
			System.IO.FileInfo fi = new System.IO.FileInfo(input);
			return new DateValue(fi.LastWriteTime).Format("s");
		}
		#endregion
	}
}
