namespace SqlFunctions {
	using System.Data.Common;

	/// <summary>
	/// Returns the string that is the concatenation of two or more string values.
	/// </summary>
	internal class ConcatFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation "
				+ "of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' "
				+ "desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' "
				+ "req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated "
				+ "string.' /></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The concatenated string.</returns>
		public override string Invoke(string[] strParams) {
			return StringUtil2.Join("", strParams);
		}
	}
}
