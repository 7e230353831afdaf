/*
 * Implements INDEXOF by validating two or three arguments and passing them to a shared
 * IndexOfFormatter. The searched text becomes the value to format, and the remaining arguments
 * become the formatter arguments in their given order.
 */
namespace SqlFunctions
{
	internal class IndexOfFunction2 : FunctionBase, TableLoader
	{
		private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();

		public IndexOfFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set at least two parameters.");
			}
			// Four or more arguments are rejected here rather than trimmed to three.
			if (args.Length > 3)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You can set at most three parameters.");
			}
			// With two arguments, the formatter receives only the text to find. With three, the
			// start location follows it as the second formatter argument, so the order must stay
			// find-then-start.
			if (args.Length == 2)
			{
				string[] searchArgs = new string[1];
				searchArgs[0] = args[1];
				return indexOfFormatter.Format(args[0], searchArgs);
			}
			string[] searchArgsWithStart = new string[2];
			searchArgsWithStart[0] = args[1];
			searchArgsWithStart[1] = args[2];
			return indexOfFormatter.Format(args[0], searchArgsWithStart);
		}
	}
}
