/*
 * Returns the first parameter (default true) when the attribute value is non-empty and every
 * character is a letter, and the second parameter (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IsAlpha : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length != 0)?secondaryAttrVals[0]:"true";
			string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"false";

			// Null or empty input yields the false string, so a true result needs at least one
			// character.
			if(StringUtil2.IsNullOrEmpty(attrval)) {
				return IfFalse;
			}

			for(int i=0; i<attrval.Length; i++) {
				// char.IsLetter accepts any Unicode letter, so 'café' passes. Values such as
				// 'ab1', 'a b' and 'a-b' fail at the first non-letter.
				if(!char.IsLetter(attrval[i])) {
					return IfFalse;
				}
			}

			return IfTrue;
 		}

	}
}
