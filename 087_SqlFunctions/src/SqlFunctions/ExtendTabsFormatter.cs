/*
 * Replaces every tab in the attribute value with a fixed run of spaces. The length comes from the
 * first argument and defaults to 8.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class ExtendTabsFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeExtendTabs()
		{
			return "<mirorel:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' />"
				+ "<output desc='The original string value with tabs replaced by space characters.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			int width = 8;
			if (args != null && args.Length != 0)
			{
				// An unparseable width falls back to 8.
				width = StringUtil2.ParseInt(args[0], 8);
			}
			string spaces = "";
			// Each tab becomes exactly width spaces whatever its column, so text is not aligned to
			// tab stops. A width of 0 or less builds an empty string, which removes tabs entirely.
			for (int i = 0; i < width; i++)
			{
				spaces += " ";
			}
			return input.Replace("\t", spaces);
		}
		#endregion
	}
}
