/*
 * Returns the first parameter (default true) when the attribute value is non-empty and every
 * character is a letter or digit, and the second parameter (default false) otherwise.
 */
using System;


namespace SqlFunctions {
  class IsAlphaNum : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></mirorel:info>";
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
			  // char.IsLetterOrDigit accepts Unicode letters and decimal digits, so 'abc123'
			  // passes. Values such as 'a_1', '1.5' or any containing a space fail at the first
			  // such character.
			  if(!char.IsLetterOrDigit(attrval[i])) {
				  return IfFalse;
			  }
		  }

		  return IfTrue;
    }

	}
}
