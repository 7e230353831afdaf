/*
 * Reads the attribute value as a year number and returns "true" when DateTimeValue.IsLeapYear
 * accepts it, otherwise "false". The first two parameters may replace those results.
 */
namespace DataAccess {
	internal class IsLeapYearFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'>" + "<ns prefix='Date'           name=" + "http://www.formatters.example/formatters/date" + " />" + "<input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  />" + "<input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' />" + "<output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' />" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Each result string is taken by position, and a null parameters array keeps both
			// defaults.
			var ifLeap = ((parameters == null || parameters.Length <= 0) ? "true" : parameters[0]);
			var ifNotLeap = ((parameters == null || parameters.Length <= 1) ? "false" : parameters[1]);
			// Null or empty input gives the not-leap result without any parsing.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotLeap;
			}
			// The text is parsed by ParseInt, with 1 as the second argument, and only the
			// resulting integer reaches IsLeapYear.
			if (!DateTimeValue.IsLeapYear(StringUtil.ParseInt(value, 1))) {
				return ifNotLeap;
			}
			return ifLeap;
		}
	}
}
