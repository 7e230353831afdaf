namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns '1' if expressionToFind is found within expressionToSearch; otherwise, 0.
	/// </summary>
	internal class ContainsFunction : FunctionBase, TableLoader {
		static ContainsFormatter containsFormatter = new ContainsFormatter();

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; "
				+ "otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' "
				+ "desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The "
				+ "character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; "
				+ "otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>'1' if expressionToFind is found within expressionToSearch; otherwise, 0.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length != 2) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Two parameters are required.", System.Array.Empty<object>());
			}
			return containsFormatter.Format(strParams[0], new string[] { strParams[1], "1", "0" });
		}
	}
}
