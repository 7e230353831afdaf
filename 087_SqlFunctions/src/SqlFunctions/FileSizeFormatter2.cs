/*
 * Returns the size in bytes of the file named by the attribute value as a decimal string, or ""
 * for an empty value.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileSizeFormatter2 : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileSize()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The size of the file.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			// FileInfo.Length throws when the file does not exist or the path names a directory.
			// That exception is not caught here.
			System.IO.FileInfo fi = new System.IO.FileInfo(input);
			return "" + fi.Length;
		}
		#endregion
	}
}
