/*
 * Returns the first argument (default "true") when the attribute value names an existing
 * directory, and the second (default "false") otherwise.
 */
namespace SqlFunctions
{
	class DirectoryExistsFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDirectoryExists()
		{
			return "<mirorel:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' />"
				+ "<input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' />"
				+ "<output desc='The string true/false or ifexist/ifnotexist as described.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// A null args array uses both defaults. A supplied empty argument is returned as it
			// is, not replaced.
			string ifTrue		= args != null && args.Length != 0 ? args[0] : "true";
			string ifFalse	= args != null && args.Length > 1 ? args[1] : "false";
			// All three checks must pass. The empty check comes first so the path helpers never
			// see an empty string; what IsDirectory and PathExists each test is decided inside
			// StringUtil2.
			if (!StringUtil2.IsNullOrEmpty(input) && StringUtil2.IsDirectory(input) && StringUtil2.PathExists(input))
			{
				return ifTrue;
			}
			return ifFalse;
		}
		#endregion
	}
}
