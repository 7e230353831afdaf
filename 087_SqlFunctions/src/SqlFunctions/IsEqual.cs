/*
 * Compares the attribute value and the first parameter as numbers. It returns the second parameter
 * (default true) when they are equal and the third (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IsEqual : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
      if (secondaryAttrVals.Length < 1)
        throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");

      // Unreadable text falls back to 0, so 'abc' equals '0'. Because the comparison is numeric,
      // '1.0' equals '1' and '01' equals '1'.
      double num = StringUtil2.ToDouble(attrval, 0d);
      double num2 = StringUtil2.ToDouble(secondaryAttrVals[0], 0d);
     	string IfTrue = (secondaryAttrVals != null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"true";
			string IfFalse = (secondaryAttrVals != null && secondaryAttrVals.Length > 2)?secondaryAttrVals[2]:"false";

      // Exact double equality is used with no tolerance, so values that differ only in the last
      // decimal place are unequal.
      if (num != num2) {
        return IfFalse;
      }
      return IfTrue;
		}

	}
}
