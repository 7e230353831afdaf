/*
 * Joins all arguments by passing them, with an empty string, to StringUtil.Ya. No argument count
 * is checked here, so any number of arguments, including none, reaches that helper.
 */
namespace DataAccess {
	internal class ConcatFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			return StringUtil.Ya("", args);
		}
	}
}
