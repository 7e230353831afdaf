/*
 * Checks whether the attribute value, read as a number, lies in the inclusive range given by the
 * first two parameters. It returns the third parameter (default true) when inside and the fourth
 * (default false) when outside.
 */
using System;


namespace SqlFunctions 
{
	class IsBetween : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			// Both bounds are required; the result strings are optional.
			if(secondaryAttrVals.Length < 2)
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set two parameters.");

			double num = StringUtil2.ToDouble(attrval, 0d);
			double bound1 = StringUtil2.ToDouble(secondaryAttrVals[0], 0d);
			double bound2 = StringUtil2.ToDouble(secondaryAttrVals[1], 0d);
			string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length > 2)?secondaryAttrVals[2]:"true";
			string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 3)?secondaryAttrVals[3]:"false";

			// Both ends are inclusive, so 5 between 5 and 10 is true. The bounds are not
			// reordered, so with 10 and 0 no value qualifies.
			if(num >= bound1 && num <= bound2) {
		        return IfTrue;
			}
			return IfFalse;
   	}

	}
}
