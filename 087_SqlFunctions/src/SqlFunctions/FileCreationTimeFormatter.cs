/*
 * Returns the creation time of the file named by the attribute value, formatted with the "s"
 * specifier, or "" for an empty value.
 */
using System.IO;
using System.Security.Cryptography;
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileCreationTimeFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileCreationTime()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The creation time of a file.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			// Exceptions from FileInfo are not caught here. An empty value never reaches it
			// because of the check above.
			System.IO.FileInfo fi = new System.IO.FileInfo(input);
			return new DateValue(fi.CreationTime).Format("s");
		}
		#endregion
	}
}
