/*
 * Reports whether one text occurs in another by checking for exactly two arguments and delegating
 * to a shared Contains instance.
 */
namespace DataAccess {
	internal class ContainsFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 2) {
				throw ErrorFactory.U(StringUtil.iH(this), "Two parameters are required.");
			}
			// The text to search goes first and the text to find second, with "1" and "0" passed
			// as the result strings the description gives for found and not found.
			return contains.Invoke(args[0], args[1], "1", "0");
		}

		/// <summary>
		/// Static, so one Contains instance serves all calls.
		/// </summary>
		private static Contains contains = new Contains();
	}
}
