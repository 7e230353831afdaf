/*
 * Returns the directory part of the path in the attribute value. It uses
 * StringUtil2.GetDirectoryName and falls back to a manual split when that throws.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DirectoryNameFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDirectoryName()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The directory name.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (StringUtil2.IsNullOrEmpty(input))
			{
				return "";
			}
			try
			{
				return StringUtil2.GetDirectoryName(input);
			}
			catch (System.Exception)
			{
				int index = System.Math.Max(input.LastIndexOf("\\"), input.LastIndexOf("/"));
				string directory = input;
				if (index >= 0)
				{
					directory = StringHelper.Substring(input, 0, index);
				}
				if (directory.Equals("..") || directory.Equals("."))
				{
					return "";
				}
				return directory;
			}
		}
		#endregion
	}
}
