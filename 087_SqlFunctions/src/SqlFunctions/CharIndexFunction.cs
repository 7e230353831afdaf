namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the starting position of the specified expression in a character string.
	/// </summary>
	internal class CharIndexFunction : FunctionBase, TableLoader {
		static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the "
				+ "specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string "
				+ "/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' "
				+ "desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional "
				+ "character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position "
				+ "if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The starting position of the specified expression in a character string.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length < 2) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must set at least two parameters.", System.Array.Empty<object>());
			}
			if (strParams.Length > 3) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You can set at most three parameters.", System.Array.Empty<object>());
			}
			if (strParams.Length == 2) {
				return indexOfFormatter.Format(strParams[1], new string[] { strParams[0] });
			}
			return indexOfFormatter.Format(strParams[1], new string[] { strParams[0], strParams[2] });
		}
	}
}
