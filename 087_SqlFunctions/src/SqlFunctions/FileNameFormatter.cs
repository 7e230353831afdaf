/*
 * Returns the file-name part of the path in the attribute value, extension included.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileNameFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileName()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The name of the file including the file extension.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// Empty values and paths that StringUtil2 reports as directories both give "", so a
			// folder path is not returned as a file name. Example: "docs/a.txt" gives "a.txt".
			if (StringUtil2.IsNullOrEmpty(input) || StringUtil2.IsDirectory(input))
			{
				return "";
			}
			return System.IO.Path.GetFileName(input);
		}
		#endregion
	}
}
