/*
 * Returns the first parameter (default true) when StringUtil2.ToBool reads the attribute value as
 * true, and the second parameter (default false) otherwise.
 */
using System;


namespace SqlFunctions 
{
	class IfBoolean : FormatterBase2, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'><ns prefix='String'         name='http://www.melmetro.com/formatters/string' /><input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
			string IfTrue = "true";
			string IfFalse = "false";

      if(secondaryAttrVals.Length != 0)
        IfTrue = secondaryAttrVals[0];
			if (secondaryAttrVals.Length > 1)
				IfFalse = secondaryAttrVals[1];

			// ToBool gets false as its second argument. An exception from the conversion yields
			// the false string instead of propagating.
			try {
			  return ((StringUtil2.ToBool(attrval,false))?IfTrue:IfFalse);
			}
			catch(System.Exception) {
				return IfFalse;
			}
		}

	}
}
