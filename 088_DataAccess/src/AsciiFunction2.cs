/*
 * Returns the numeric code of the first character of the first argument as a string, so "Abc"
 * gives "65"; any further arguments are ignored.
 */
namespace DataAccess {
	internal class AsciiFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// No argument, or a null or empty one, gives "0".
			if (args.Length == 0 || args[0] == null || args[0].Length == 0) {
				return "" + (int)(0);
			}
			// The cast yields the UTF-16 code of the char, so non-ASCII text gives codes above
			// 127.
			return "" + (int)args[0][0];
		}
	}
}
