/*
 * Inserts the second parameter into the attribute value at the index given by the first.
 */
using System;


namespace SqlFunctions 
{
	class InsertString : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></mirorel:info>";
		}

    public override string Format(string attrval, string[] secondaryAttrVals) {
      // Both the index and the string to insert are required.
      if(secondaryAttrVals.Length < 2)
        throw new ProviderException(StringUtil2.GetFormatterName(this), "Not enough arguments.");

      // An unparsable index becomes 0, and the index is clamped to 0..length. Inserting '!' into
      // 'hello' at 10 gives 'hello!', and at -3 gives '!hello'.
      int index = StringUtil2.ToInt(secondaryAttrVals[0], 0);
      index = Math.Max(index, 0);
			index = Math.Min(index, attrval.Length);

      string str = secondaryAttrVals[1];
      return StringHelper.Substring(attrval, 0, index) + str + StringHelper.SubstringFrom(attrval, index);
    }

	}
}
