/*
 * Returns the second parameter (default true) when the attribute value, read as a number, is
 * strictly less than the first parameter, and the third (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IsLess : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
		if (secondaryAttrVals.Length < 1)
			throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");

		double num = StringUtil2.ToDouble(attrval, 0d);
		double num2 = StringUtil2.ToDouble(secondaryAttrVals[0], 0d);
     	string IfTrue = (secondaryAttrVals != null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"true";
		string IfFalse = (secondaryAttrVals != null && secondaryAttrVals.Length > 2)?secondaryAttrVals[2]:"false";

		// The test is written as not-less, so every case that is not strictly below goes to the
		// false string. This includes equal values such as 3 against 3.
		if (!(num < num2)) {
			return IfFalse;
		}
		return IfTrue;
		}

	}
}
