/*
 * Returns the first argument (default "true") when the path in the attribute value exists, and the
 * second (default "false") otherwise.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileExistsFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFileExists()
		{
			return "<mirorel:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' />"
				+ "<input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' />"
				+ "<output desc='The string true/false or ifexist/ifnotexist as described.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// A null args array uses both defaults. A supplied empty argument is returned as it
			// is, not replaced.
			string ifTrue		= args != null && args.Length > 0 ? args[0] : "true";
			string ifFalse	= args != null && args.Length > 1 ? args[1] : "false";
			// The empty check comes first so PathExists never receives an empty string. Whether a
			// directory also counts as existing is decided inside PathExists.
			if (!StringUtil2.IsNullOrEmpty(input) && StringUtil2.PathExists(input))
			{
				return ifTrue;
			}
			return ifFalse;
		}
		#endregion
	}
}
