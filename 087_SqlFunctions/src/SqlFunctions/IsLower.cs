/*
 * Returns the first parameter (default true) when the attribute value has at least one letter and
 * all its letters are lowercase, and the second (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IsLower : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
      string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length != 0)?secondaryAttrVals[0]:"true";
      string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"false";

      if(StringUtil2.IsNullOrEmpty(attrval)) {
        return IfFalse;
      }

      bool hasLetter = false;
      for(int i=0; i<attrval.Length; i++) {
        // Non-letters are skipped. Any letter that is not lowercase, whether uppercase, titlecase
        // or uncased like a CJK character, fails at once.
        if(char.IsLetter(attrval[i]) && !char.IsLower(attrval[i])) {
          return IfFalse;
        }
        hasLetter |= char.IsLetter(attrval[i]);
      }

      // A value with no letters at all, such as '123', gets the false string, while 'abc1' gets
      // the true one.
      return hasLetter ? IfTrue : IfFalse;
    }

	}
}
