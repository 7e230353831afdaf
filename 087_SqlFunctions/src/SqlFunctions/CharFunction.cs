namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Converts the integer ASCII code to the corresponding character.
	/// </summary>
	internal class CharFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString "
				+ "        name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through "
				+ "255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned "
				+ "if the integer is not in the range from 0 to 255.'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The character corresponding to the specified ASCII code.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length != 1) {
				throw new ProviderException("CHAR", LocalizedMessages.GetMessage("You must set one parameter.", System.Array.Empty<object>()));
			}
			if (strParams[0] == null) {
				return "\0";
			}
			int val = -1;
			try {
				val = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
			}
			if (val >= 0 && val <= 255) {
				return ((char) val).ToString() ?? "";
			}
			return null;
		}
	}
}
