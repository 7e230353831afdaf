/*
 * Checks that two or three arguments were given and forwards them to a shared IndexOfFormatter,
 * naming the function in errors through StringUtil.iH(this).
 */
namespace DataAccess {
	class CharIndexFunction2 : FunctionBase2, IFormatter
	{
		public string Describe() {
			return "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length < 2) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set at least two parameters.");
			}
			if (args.Length > 3) {
				throw ErrorFactory.U(StringUtil.iH(this), "You can set at most three parameters.");
			}
			if (args.Length == 2) {
				// indexOf.Format receives the text to search (args[1]) before the text to find
				// (args[0]), the reverse of the function's own argument order; in the
				// three-argument call the start location stays third.
				return indexOf.Format(args[1], args[0]);
			}
			return indexOf.Format(args[1], args[0], args[2]);
		}

		/// <summary>
		/// Static, so one formatter instance serves every call.
		/// </summary>
		private static IndexOfFormatter indexOf = new IndexOfFormatter();
	}
}
