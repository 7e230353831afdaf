/*
 * Returns the first parameter (default true) when the attribute value is non-empty and made only
 * of digits, and the second parameter (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IsDigits : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
      string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length != 0)?secondaryAttrVals[0]:"true";
      string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"false";

      // Null or empty input gives the false string.
      if(StringUtil2.IsNullOrEmpty(attrval)) {
        return IfFalse;
      }

      for(int i=0; i<attrval.Length; i++) {
        // char.IsDigit accepts any Unicode decimal digit, so '0042' passes. Values such as '-1',
        // '1.5' and '1 000' fail at the first non-digit.
        if(!char.IsDigit(attrval[i])) {
          return IfFalse;
        }
      }

      return IfTrue;

    }

	}
}
