using System;
namespace DataAccess {
	/// <summary>
	/// Returns the first string only when every letter is lowercase and there is at least one letter.
	/// </summary>
	internal class IsLowerFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />" + "<input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />" + "<output desc='The string true/false or iflower/ifnotlower as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			var ifLower = (parameters == null || parameters.Length <= 0) ? "true" : parameters[0];
			var ifNotLower = (parameters == null || parameters.Length <= 1) ? "false" : parameters[1];
			// An empty value counts as not lowercase.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotLower;
			}
			var hasLetter = false;
			for (var i = 0; i < value.Length; i++) {
				// Only letters must be lowercase, so digits or spaces, as in "abc1", are
				// skipped.
				if (char.IsLetter(value[i])) {
					if (!char.IsLower(value[i])) {
						return ifNotLower;
					}
					hasLetter = true;
				}
			}
			return hasLetter ? ifLower : ifNotLower;
		}
	}
}
