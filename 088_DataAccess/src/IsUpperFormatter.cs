using System;
namespace DataAccess {
	/// <summary>
	/// Returns the first string only when every letter is uppercase and there is at least one letter.
	/// </summary>
	internal class IsUpperFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' />" + "<input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' />" + "<output desc='The string true/false or ifupper/ifnotupper as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			var ifUpper = ((parameters == null || parameters.Length <= 0) ? "true" : parameters[0]);
			var ifNotUpper = ((parameters == null || parameters.Length <= 1) ? "false" : parameters[1]);
			// An empty value counts as not uppercase.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotUpper;
			}
			var hasLetter = false;
			for (var i = 0; i < value.Length; i++) {
				// Every letter must be uppercase, so "AB1" or "A B" give ifupper.
				if (char.IsLetter(value[i]) && !char.IsUpper(value[i])) {
					return ifNotUpper;
				}
				hasLetter |= char.IsLetter(value[i]);
			}
			return hasLetter ? ifUpper : ifNotUpper;
		}
	}
}
