/*
 * Returns the first parameter (default true) when DateValue.IsLeapYear reports the attribute
 * value's year as leap, and the second (default false) otherwise.
 */
namespace SqlFunctions 
{
	class IsLeapYear2 : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length != 0)?secondaryAttrVals[0]:"true";
			string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"false";

			// Null or empty values give the false string without any year check.
			if(StringUtil2.IsNullOrEmpty(attrval)) {
				return IfFalse;
			}

			// The value is read whole as an integer with 1 as the fallback, so unreadable text is
			// checked as year 1.
			if(!DateValue.IsLeapYear(StringUtil2.ToInt(attrval, 1))) {
				return IfFalse;
			}

			return IfTrue;
 	}

	}
}
