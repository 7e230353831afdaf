using System;
namespace DataAccess {
	/// <summary>
	/// Returns the first string only when every character is uppercase.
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
			for (var i = 0; i < value.Length; i++) {
				// Every character must be uppercase, so "AB1" or "A B" give ifnotupper.
				if (!char.IsUpper(value[i])) {
					return ifNotUpper;
				}
			}
			return ifUpper;
		}
	}
}
